/*
 * Shows the building on a tile. StartTransformIn activates the layer, picks the Animator
 * controller matching the tile type, and sets AnimState 0, then 1 after 1.5 seconds; types without
 * a controller case hide the layer instead. StartTransformOut sets AnimState 2 and hides the layer
 * after 1.5 seconds. UpdateColors tints the sprite by tile type from UILogic's or ColorLogic's
 * configs.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
    public class LayerStructure : Base.BaseMonoBehaviour
    {
        public RuntimeAnimatorController protectorAnimator;
        public RuntimeAnimatorController darkProtectorAnimator;
        public RuntimeAnimatorController barracksAnimator;
        public RuntimeAnimatorController darkBarracksAnimator;
        public RuntimeAnimatorController seederAnimator;
        public RuntimeAnimatorController darkSeederAnimator;
        public RuntimeAnimatorController sageAnimator;
        public RuntimeAnimatorController purifyAnimator;
        public RuntimeAnimatorController altarAnimator;
        public RuntimeAnimatorController darkAltarAnimator;
        public RuntimeAnimatorController waterExtractorAnimator;
        public RuntimeAnimatorController nutrientsExtractorAnimator;

        private Tile parentTile;
        private Animator animator;
        private SpriteRenderer sr;

        /// <summary>
        /// No controller is set here; StartTransformIn assigns one from the tile type each time.
        /// </summary>
        private void Awake()
        {
            parentTile = GetComponentInParent<Tile>();
            animator = GetComponent<Animator>();
            // Starts hidden until StartTransformIn.
            gameObject.SetActive(false);
            sr = GetComponent<SpriteRenderer>();
        }

        public void UpdateColors()
        {
            // Types without a case keep their current tint.
            switch (parentTile.type)
            {
                // SAGE shares the seeder colour.
                case TileType.SAGE:
                    sr.color = UILogic.instance.config.seederColor;
                    break;
                case TileType.ALTAR:
                    sr.color = ColorLogic.instance.configColor.altarColor;
                    break;
                case TileType.SEEDER:
                    sr.color = UILogic.instance.config.seederColor;
                    break;
                case TileType.WATER_EXTRACTOR:
                    sr.color = ColorLogic.instance.configColor.waterExtractorColor;
                    break;
                case TileType.NUTRIENT_EXTRACTOR:
                    sr.color = ColorLogic.instance.configColor.nutrientsExtractorColor;
                    break;
                case TileType.PROTECTOR:
                    sr.color = ColorLogic.instance.configColor.protectorColor;
                    break;
                case TileType.PURIFY:
                    sr.color = UILogic.instance.config.purifyColor;
                    break;
                case TileType.BARRACKS:
                    sr.color = ColorLogic.instance.configColor.barrakcsColor;
                    break;
                case TileType.DARK_PROTECTOR:
                    sr.color = UILogic.instance.config.darkProtectorColor;
                    break;
                case TileType.DARK_BARRACKS:
                    sr.color = UILogic.instance.config.darkBarracksColor;
                    break;
                case TileType.DARK_SAGE:
                    sr.color = UILogic.instance.config.darkSageColor;
                    break;
                case TileType.DARK_ALTAR:
                    sr.color = UILogic.instance.config.darkAltarColor;
                    break;
            }
        }

        public void StartTransformOut()
        {
            // Cancels a pending WaitIn so its EndTransformIn cannot set state 1 over the removal
            // animation.
            StopAllCoroutines();
            if (animator.isInitialized && animator.runtimeAnimatorController != null)
            {
                animator.SetInteger("AnimState", 2);
            }
            // A layer that is already inactive gets no coroutine and simply stays hidden.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("WaitOut");
            }
        }
        private IEnumerator WaitOut()
        {
            yield return new WaitForSeconds(1.5f);
            EndTransformOut();
        }
        public void EndTransformOut()
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        public void StartTransformIn()
        {
            StopAllCoroutines();
            // Activated before the switch; the default case deactivates it again for types with no
            // structure art.
            gameObject.SetActive(true);

            switch (parentTile.type)
            {
                case TileType.SAGE:
                    animator.runtimeAnimatorController = sageAnimator;
                    break;
                case TileType.ALTAR:
                    animator.runtimeAnimatorController = altarAnimator;
                    break;
                case TileType.SEEDER:
                    animator.runtimeAnimatorController = seederAnimator;
                    break;
                case TileType.WATER_EXTRACTOR:
                    animator.runtimeAnimatorController = waterExtractorAnimator;
                    break;
                case TileType.NUTRIENT_EXTRACTOR:
                    animator.runtimeAnimatorController = nutrientsExtractorAnimator;
                    break;
                case TileType.PROTECTOR:
                    animator.runtimeAnimatorController = protectorAnimator;
                    break;
                case TileType.PURIFY:
                    animator.runtimeAnimatorController = purifyAnimator;
                    break;
                case TileType.DARK_PROTECTOR:
                    animator.runtimeAnimatorController = darkProtectorAnimator;
                    break;
                case TileType.BARRACKS:
                    animator.runtimeAnimatorController = barracksAnimator;
                    break;
                case TileType.DARK_BARRACKS:
                    animator.runtimeAnimatorController = darkBarracksAnimator;
                    break;
                // DARK_SAGE uses the dark seeder controller.
                case TileType.DARK_SAGE:
                    animator.runtimeAnimatorController = darkSeederAnimator;
                    break;
                case TileType.DARK_ALTAR:
                    animator.runtimeAnimatorController = darkAltarAnimator;
                    break;
                default:
                    gameObject.SetActive(false);
                    break;
            }

            if (animator.isInitialized && animator.runtimeAnimatorController != null)
            {
                animator.SetInteger("AnimState", 0);
            }
            // False after the default case, or while the tile itself is inactive, so no WaitIn is
            // started then.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("WaitIn");
            }
        }
        private IEnumerator WaitIn()
        {
            yield return new WaitForSeconds(1.5f);
            EndTransformIn();
        }
        /// <summary>
        /// Moves to AnimState 1 after the entry animation; it can also be called directly to skip
        /// the wait.
        /// </summary>
        public void EndTransformIn()
        {
            StopAllCoroutines();
            if (animator.isInitialized && animator.runtimeAnimatorController != null)
            {
                animator.SetInteger("AnimState", 1);
            }
        }
    }
}
