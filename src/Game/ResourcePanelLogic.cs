/*
 * Updates the resource panel. Three fill bars show how far each producer's cycle has run, and the
 * labels show the available counts from ResourceLogic. UpdateColors tints the bars and icons from
 * the colour settings.
 */
using UnityEngine;
using UnityEngine.UI;

using Base;

namespace Game
{
    public class ResourcePanelLogic : BaseMonoBehaviour
    {
        public BaseFillBar2D progressSeed;
        public BaseFillBar2D progressWater;
        public BaseFillBar2D progressNutrients;
        public Image seedIcon;
        public Image waterIcon;
        public Image nutrientsIcon;
        public Text seedsCountLabel;
        public Text waterCountLabel;
        public Text nutrientsCountLabel;


        public void UpdateAvailableResourceLabels(float seedTime, float waterTime, float nutrientsTime)
        {
            // Each bar shows elapsed time over the configured cycle length, so seedTime 3 with
            // seeder_cycle 12 gives 0.25. The elapsed times come from the caller.
            this.progressSeed.percent = seedTime / LevelLogic.instance.config.seeder_cycle;
            this.progressWater.percent = waterTime / LevelLogic.instance.config.waterExtractor_cycle;
            this.progressNutrients.percent = nutrientsTime / LevelLogic.instance.config.nutrientsExtractor_cycle;

            this.seedsCountLabel.text = ResourceLogic.instance.availableResources.seeds.ToString();
            this.waterCountLabel.text = ResourceLogic.instance.availableResources.water.ToString();
            this.nutrientsCountLabel.text = ResourceLogic.instance.availableResources.nutrients.ToString();
        }

        public void UpdateColors()
        {
            // The seed colour comes from UILogic's config, while water and nutrients come from
            // ColorLogic. Changing one source therefore does not recolour all three.
            this.progressSeed.SetBarColor(UILogic.instance.config.seederColor);
            this.progressWater.SetBarColor(ColorLogic.instance.configColor.waterExtractorColor);
            this.progressNutrients.SetBarColor(ColorLogic.instance.configColor.nutrientsExtractorColor);

            this.seedIcon.color = UILogic.instance.config.seederColor;
            this.waterIcon.color = ColorLogic.instance.configColor.waterExtractorColor;
            this.nutrientsIcon.color = ColorLogic.instance.configColor.nutrientsExtractorColor;
        }


        public void Show(bool show)
        {
            if (show)
            {
                this.TransitionIn();
            }
            else
            {
                this.TransitionOut();
            }
        }
    }
}
