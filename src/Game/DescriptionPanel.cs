/*
 * Runs the side panel next to the build menu that describes one structure type and its cost. Show
 * fills the title, description and requirement texts from TextLogic, and shows the requirement
 * line only when CanBuild returns 0. It writes the costs that ResourceLogic.GetCost computes for
 * the build menu's tile and highlighted path, then places itself beside the menu. While shown,
 * Update colours each cost red when it exceeds the available resources and repositions the panel.
 * Click builds the selected button's type when CanBuild returns 2 and closes the build menu. Every
 * step reads the build menu's currentTile, so the panel only works while the menu has a tile.
 */
using UnityEngine;
using Base;
using UnityEngine.UI;

namespace Game
{
	public class DescriptionPanel : BaseMonoBehaviour {

		public Image buildSeedIcon;
		public Image buildNutrientsIcon;
		public Image buildWaterIcon;

		public Text titleText;
		public Text descriptionText;
		public Text requirementText;

		public Text costSeedsText;
		public Text costWaterText;
		public Text costNutrientsText;

		private RectTransform menuRect;
		private RectTransform descRect;
		private TileType type;

		private bool inScreen = false;

		public void Show(TileType showType){
				

			// Both rects are cached on the first Show and reused by SetPosition.
			if (menuRect == null)
				menuRect = UILogic.instance.canvas.buildMenu.GetComponent<RectTransform>();
			if (descRect == null)
				descRect = GetComponent<RectTransform>();

			type = showType;

			// A type not listed here leaves the previous texts in place.
			switch (type) {
			case TileType.BARRACKS:
				{
					titleText.text = TextLogic.instance.DescriptionPanel_Title_Barracks.GetText ();
					descriptionText.text = TextLogic.instance.DescriptionPanel_Description_Barracks.GetText ();
					requirementText.text = TextLogic.instance.DescriptionPanel_Requirement_Barracks.GetText ();
				}
				break;
			case TileType.NUTRIENT_EXTRACTOR:
				{
					titleText.text = TextLogic.instance.DescriptionPanel_Title_Nutrients_Extractor.GetText ();
					descriptionText.text = TextLogic.instance.DescriptionPanel_Description_Nutrients_Extractor.GetText ();
					requirementText.text = TextLogic.instance.DescriptionPanel_Requirement_Nutrients_Extractor.GetText ();
				}
				break;
			case TileType.PROTECTOR:
				{
					titleText.text = TextLogic.instance.DescriptionPanel_Title_Protector.GetText ();
					descriptionText.text = TextLogic.instance.DescriptionPanel_Description_Protector.GetText ();
					requirementText.text = TextLogic.instance.DescriptionPanel_Requirement_Protector.GetText ();
				}
				break;
			case TileType.ROOTS:
				{
					titleText.text = TextLogic.instance.DescriptionPanel_Title_Roots.GetText ();
					descriptionText.text = TextLogic.instance.DescriptionPanel_Description_Roots.GetText ();
					requirementText.text = TextLogic.instance.DescriptionPanel_Requirement_Roots.GetText ();
				}
				break;
			case TileType.SEEDER:
				{
					titleText.text = TextLogic.instance.DescriptionPanel_Title_Seeder.GetText ();
					descriptionText.text = TextLogic.instance.DescriptionPanel_Description_Seeder.GetText ();
					requirementText.text = TextLogic.instance.DescriptionPanel_Requirement_Seeder.GetText ();
				}
				break;
			case TileType.WATER_EXTRACTOR:
				{
					titleText.text = TextLogic.instance.DescriptionPanel_Title_Water_Extractor.GetText ();
					descriptionText.text = TextLogic.instance.DescriptionPanel_Description_Water_Extractor.GetText ();
					requirementText.text = TextLogic.instance.DescriptionPanel_Requirement_Water_Extractor.GetText ();
				}
				break;
			}

			// BuildMenu.ShowDescription only calls Show when currentTile is set, which this line
			// needs.
			requirementText.gameObject.SetActive(UILogic.instance.canvas.buildMenu.currentTile.CanBuild(type, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile) == 0);
			MapResources res = ResourceLogic.instance.GetCost (type, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile);
			// Positive costs get a minus sign and are capped at two digits: 5 shows "-5", 120
			// shows "-99", and 0 shows "0".
			costSeedsText.text = (res.seeds > 0 ? "-" : string.Empty) + (res.seeds > 98 ? "99" : res.seeds.ToString());
			costWaterText.text = (res.water > 0 ? "-" : string.Empty) + (res.water > 98 ? "99" : res.water.ToString());
			costNutrientsText.text = (res.nutrients > 0 ? "-" : string.Empty) + (res.nutrients > 98 ? "99" : res.nutrients.ToString());
				
			inScreen = true;
			SetPosition ();
			TransitionIn ();

		}

        void Update()
        {
            if (inScreen)
            {
                // The cost is recomputed every frame because the resources, the path or the tile
                // can change while the panel is open.
                MapResources cost = ResourceLogic.instance.GetCost(type, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile);
                costSeedsText.color = (cost.seeds <= ResourceLogic.instance.availableResources.seeds ? Color.white : Color.red);
                costWaterText.color = (cost.water <= ResourceLogic.instance.availableResources.water ? Color.white : Color.red);
                costNutrientsText.color = (cost.nutrients <= ResourceLogic.instance.availableResources.nutrients ? Color.white : Color.red);

                SetPosition();
            }
        }

		private void SetPosition(){
			Vector2 newPos = new Vector2 (0, 0);

			// The panel goes on the side away from the screen centre's opposite: if the menu sits
			// left of centre, the panel goes right. It is offset by two half-widths so their edges
			// meet; a menu 300 wide and a panel 200 wide give x = 250.
			if (menuRect.anchoredPosition.x < 0) {
				newPos.x = menuRect.rect.width / 2 + descRect.rect.width / 2;
			} else {
				newPos.x = -menuRect.rect.width / 2 - descRect.rect.width / 2;
			}
			descRect.anchoredPosition = newPos;
		}

		public void Click(){
			
            // The flag is set first, so it is raised even when nothing gets built.
            InputManager.instance.uiClicked = true;

			UILogic.instance.PlaySound ("click");
			BuildMenuButton btn = UILogic.instance.canvas.buildMenu.selectedButton;
            // Building needs CanBuild to return 2, a different code from the 0 that shows the
            // requirement text, and uses the same path and tile.
            if (btn != null && UILogic.instance.canvas.buildMenu.currentTile.CanBuild(btn.tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile) == 2) {
                UILogic.instance.canvas.buildMenu.currentTile.Build(btn.tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile);
				UILogic.instance.canvas.buildMenu.Hide ();
			}

		}

		public void Hide(){
			TransitionOut ();
			// Clearing inScreen stops Update from recolouring and repositioning the panel.
			gameObject.SetActive (false);
			inScreen = false;
		}

		public void UpdateColors(){
			// The seed icon takes its colour from UILogic's config, while the other two icons use
			// ColorLogic.
			buildSeedIcon.color = UILogic.instance.config.seederColor;
			buildWaterIcon.color = ColorLogic.instance.configColor.waterExtractorColor;
			buildNutrientsIcon.color = ColorLogic.instance.configColor.nutrientsExtractorColor;
		}

	}
}
