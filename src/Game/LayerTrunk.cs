/*
 * Shows the trunk under a building on a tile. StartTransformIn keeps the layer active only for the
 * listed building types and sets AnimState 0, then 1 after one second. StartTransformOut sets
 * AnimState 2 and hides the layer after one second. One controller, set in Awake, serves every
 * type, and UpdateColors applies the configured trunk colour.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
    public class LayerTrunk : Base.BaseMonoBehaviour
    {
        public RuntimeAnimatorController trunkAnimator;
        private Tile parentTile;
        private Animator animator;
        private SpriteRenderer sr;

        private void Awake()
        {
            parentTile = GetComponentInParent<Tile>();
            animator = GetComponent<Animator>();
            animator.runtimeAnimatorController = trunkAnimator;
            gameObject.SetActive(false);
            sr = GetComponent<SpriteRenderer>();
        }

        public void UpdateColors()
        {
            sr.color = ColorLogic.instance.configColor.trunkColor;
        }

        public void StartTransformOut()
        {
            // Cancels a pending WaitIn so it cannot move the animation back to state 1.
            StopAllCoroutines();
            if (animator.isInitialized && animator.runtimeAnimatorController != null)
            {
                animator.SetInteger("AnimState", 2);
            }
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("WaitOut");
            }
        }
        private IEnumerator WaitOut()
        {
            yield return new WaitForSeconds(1f);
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
            gameObject.SetActive(true);

            // ALTAR, DARK_ALTAR and all non-building types fall to the default case and get no
            // trunk.
            switch (parentTile.type)
            {
                case TileType.SEEDER:
                case TileType.WATER_EXTRACTOR:
                case TileType.NUTRIENT_EXTRACTOR:
                case TileType.PROTECTOR:
                case TileType.BARRACKS:
                case TileType.SAGE:
                case TileType.PURIFY:
                case TileType.DARK_BARRACKS:
                case TileType.DARK_PROTECTOR:
                case TileType.DARK_SAGE:
                    break;
                default:
                    gameObject.SetActive(false);
                    break;
            }

            if (animator.isInitialized && animator.runtimeAnimatorController != null)
            {
                animator.SetInteger("AnimState", 0);
            }
            // No WaitIn is started when the default case hid the layer or the tile is inactive.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("WaitIn");
            }
        }
        private IEnumerator WaitIn()
        {
            yield return new WaitForSeconds(1f);
            EndTransformIn();
        }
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
