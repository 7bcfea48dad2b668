/*
 * Draws one root segment of a tile for its side: LEFT, RIGHT, TOP, BOTTOM or CENTER.
 * StartTransformIn shows the CENTER segment when the tile holds a friendly structure, and a side
 * segment when this tile and the neighbour on that side are both tagged Friendly and neither is an
 * ALTAR. Transitions set the Animator's AnimState and, when propagate is true, repeat once on the
 * facing segment of the neighbour with propagate false, so the call does not bounce back. A
 * one-second coroutine then finishes each transition unless a newer one cancels it first.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
    public class LayerRoot : Base.BaseMonoBehaviour
    {
        public RootSide side;
        public RuntimeAnimatorController rootAnimator;
        private Tile parentTile;
        private Animator animator;
        /// <summary>
        /// True while the segment is shown; it keeps the same transition from starting twice.
        /// </summary>
        private bool connected;
        /// <summary>
        /// The facing segment and the neighbour tile are looked up lazily and cached; a null result
        /// is looked up again on the next call.
        /// </summary>
        private LayerRoot connectedRoot;
        private Tile connectedTile;
        private SpriteRenderer sr;

        private void Awake()
        {
            parentTile = GetComponentInParent<Tile>();
            animator = GetComponent<Animator>();
            animator.runtimeAnimatorController = rootAnimator;
            gameObject.SetActive(false);
            sr = GetComponent<SpriteRenderer>();
            sr.color = ColorLogic.instance.configColor.rootColor;
        }

        public void UpdateColors()
        {
            sr.color = ColorLogic.instance.configColor.rootColor;
        }

        /// <summary>
        /// Finds the neighbour's root on the opposite side; for example, a LEFT root of tile (3,4)
        /// pairs with the RIGHT root of (2,4). The loop does not stop early, so the last match
        /// wins, and a CENTER root never matches.
        /// </summary>
        private LayerRoot GetConnectedRoot()
        {
            if (connectedRoot == null)
            {
                Tile t = GetConnectedTile();
                if (t != null)
                {
                    foreach (LayerRoot layer in t.rootLayer)
                    {
                        if (side == RootSide.LEFT && layer.side == RootSide.RIGHT)
                        {
                            connectedRoot = layer;
                        }
                        else if (side == RootSide.RIGHT && layer.side == RootSide.LEFT)
                        {
                            connectedRoot = layer;
                        }
                        else if (side == RootSide.TOP && layer.side == RootSide.BOTTOM)
                        {
                            connectedRoot = layer;
                        }
                        else if (side == RootSide.BOTTOM && layer.side == RootSide.TOP)
                        {
                            connectedRoot = layer;
                        }
                    }
                }
            }
            return connectedRoot;
        }

        private Tile GetConnectedTile()
        {
            if (connectedTile == null)
            {
                if (side == RootSide.LEFT)
                {
                    connectedTile = TileLogic.instance.GetTile(parentTile.posX - 1, parentTile.posY);
                }
                else if (side == RootSide.RIGHT)
                {
                    connectedTile = TileLogic.instance.GetTile(parentTile.posX + 1, parentTile.posY);
                }
                else if (side == RootSide.TOP)
                {
                    // TOP is one step up in posY, and BOTTOM one step down.
                    connectedTile = TileLogic.instance.GetTile(parentTile.posX, parentTile.posY + 1);
                }
                else if (side == RootSide.BOTTOM)
                {
                    connectedTile = TileLogic.instance.GetTile(parentTile.posX, parentTile.posY - 1);
                }
            }
            return connectedTile;
        }

        public void StartTransformOut(bool propagate)
        {
            // Cancels a pending WaitIn or WaitOut so an earlier transition cannot finish over this
            // one.
            StopAllCoroutines();
            if (connected)
            {
                if (animator.isInitialized && animator.runtimeAnimatorController != null)
                {
                    // AnimState 3 is used by the segment that starts the removal, and 4 by the
                    // neighbour that follows it.
                    animator.SetInteger("AnimState", (propagate) ? 3 : 4);
                }
                if (propagate && GetConnectedRoot() != null)
                {
                    GetConnectedRoot().StartTransformOut(false);
                }
            }


            // Unity does not start coroutines on inactive objects, so an already hidden segment
            // skips the wait.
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
            // Clearing connected here lets a later StartTransformIn show the segment again.
            if (connected)
            {
                connected = false;
                gameObject.SetActive(false);
            }
        }

        public void StartTransformIn(bool propagate)
        {
            StopAllCoroutines();
            if (!connected)
            {
                // On a tile with a friendly structure, only CENTER is connected here; side
                // segments may still connect through the next check.
                if (HasFriendlyStructure())
                {
                    connected = side == RootSide.CENTER;
                }

                // Both tiles must be tagged Friendly, and neither may be an ALTAR.
                if (parentTile.tag == "Friendly" && parentTile.type != TileType.ALTAR && GetConnectedTile() != null && GetConnectedTile().tag == "Friendly" && GetConnectedTile().type != TileType.ALTAR)
                {
                    connected = true;
                }

                if (connected)
                {
                    gameObject.SetActive(true);
                    if (animator.isInitialized && animator.runtimeAnimatorController != null)
                    {
                        animator.SetInteger("AnimState", (propagate) ? 1 : 0);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }

                // Propagation happens even if this segment ended up hidden, so the neighbour
                // re-evaluates its own side.
                if (propagate && GetConnectedRoot() != null)
                {
                    GetConnectedRoot().StartTransformIn(false);
                }
            }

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
            // State 2 follows the grow states 0 and 1, and is set only for a shown segment.
            if (connected && animator.isInitialized && animator.runtimeAnimatorController != null)
            {
                animator.SetInteger("AnimState", 2);
            }
        }

        /// <summary>
        /// True for the seven friendly building types listed; ALTAR is not among them.
        /// </summary>
        private bool HasFriendlyStructure()
        {
            return parentTile.type == TileType.PURIFY ||
                   parentTile.type == TileType.PROTECTOR ||
                   parentTile.type == TileType.SEEDER ||
                   parentTile.type == TileType.SAGE ||
                   parentTile.type == TileType.BARRACKS ||
                   parentTile.type == TileType.WATER_EXTRACTOR ||
                   parentTile.type == TileType.NUTRIENT_EXTRACTOR;
        }
    }
}
