/*
 * Shows tutorial hint arrows on the map during certain tutorial steps and places damage arrows on
 * request. Each frame, Update checks the game type and the current tutorial step. While a matching
 * step is active, a timer advances with game time; when it passes its maximum, the protector,
 * seeder or purify arrows are placed over the relevant tiles. Leaving the step hides those arrows.
 * Init primes the timers and hides everything, and SetArrowPos is the shared placement used by the
 * hints and by PlaceDamage.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Base;

namespace Game
{
    public class ReminderLogic : BaseMonoBehaviour
    {
        public GameObject protectorArrow;
        public List<GameObject> seederArrows;
        public List<GameObject> purifyArrows;

        public GameObject damageArrowPrefab;

        /// <summary>
        /// Seconds gathered towards the next arrow display for each hint. Only Init resets them, so
        /// they keep their value when a step is left and entered again.
        /// </summary>
        private float timeProtector;
        private float timeSeeder;
        private float timePurify;
        /// <summary>
        /// Repeat intervals in seconds: the protector arrow every 8 seconds, seeder and purify
        /// arrows every 30.
        /// </summary>
        private float maxTimeProtector = 8;
        private float maxTimeSeeder = 30;
        private float maxTimePurify = 30;


        public void Init()
        {
            // Each timer starts 2 seconds short of its maximum, so the first arrows appear about 2
            // seconds of game time into a step. For example, the protector timer starts at 6 and
            // passes 8 after just over 2 seconds.
            this.timeProtector = this.maxTimeProtector - 2;
            this.timeSeeder = this.maxTimeSeeder - 2;
            this.timePurify = this.maxTimePurify - 2;
            this.HideArrows();
            this.gameObject.SetActive(false);
        }

        private void HideArrows()
        {
            this.protectorArrow.SetActive(false);
            foreach (GameObject go in this.seederArrows)
            { go.SetActive(false); }
            foreach (GameObject go in this.purifyArrows)
            { go.SetActive(false); }
        }

        public void Show(bool show)
        {
            if (show)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        private void SetArrowPos(GameObject arr, Tile t)
        {
            // A sorting order three above the tile's own order draws the arrow over that tile.
            // Alpha is reset to full so an arrow that faded out earlier is visible again before it
            // transitions in.
            arr.GetComponentInChildren<SpriteRenderer>(true).sortingOrder = t.order + 3;
            arr.transform.position = t.transform.position;
            arr.SetColor2DAlpha(1.0f, false);
            arr.TransitionIn();
            arr.GetComponent<BaseTransition2D>().transitionOutAutoStart = true;
        }

        private void Update()
        {
            if (LevelLogic.instance.IsClassicGame())
            {
                if ((UILogic.instance.canvas.tutorialPanel.stepClassic == TutorialStepClassic.PROTECTOR_DIALOG) ||
                (UILogic.instance.canvas.tutorialPanel.stepClassic == TutorialStepClassic.PROTECTOR))
                {
                    // The timer only advances while the game has started, so no arrows appear
                    // before then.
                    this.timeProtector += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
                    if (this.timeProtector > this.maxTimeProtector)
                    {
                        // Subtracting the interval instead of zeroing keeps the overshoot, so 8.05
                        // becomes 0.05.
                        this.timeProtector -= this.maxTimeProtector;

                        Tile altarTile = null;
                        // The dark barracks is looked up by name in two slots, _0 and then _1, and
                        // each slot pairs with a fixed altar name, _1 or _3. If neither slot holds
                        // a DARK_BARRACKS tile, altarTile stays null and no arrow is placed this
                        // cycle.
                        Tile darkBarracksTile = TileLogic.instance.GetTileByName("Tile_" + MapSpecialType.DB_FIRST.ToString() + "_0");
                        if (darkBarracksTile.type == TileType.DARK_BARRACKS)
                        { altarTile = TileLogic.instance.GetTileByName("Tile_" + TileType.ALTAR.ToString() + "_1"); }
                        else
                        {
                            darkBarracksTile = TileLogic.instance.GetTileByName("Tile_" + MapSpecialType.DB_FIRST.ToString() + "_1");
                            if (darkBarracksTile.type == TileType.DARK_BARRACKS)
                            { altarTile = TileLogic.instance.GetTileByName("Tile_" + TileType.ALTAR.ToString() + "_3"); }
                        }
                        if (altarTile != null)
                        {
                            // An altar in the left half of the map gets the arrow one column lower
                            // in x; otherwise the arrow goes one step higher in y. For example,
                            // with tilesX 10, w is 5, so an altar at posX 3 puts the arrow at (2,
                            // posY).
                            int w = LevelLogic.instance.config.tilesX / 2;
                            if (altarTile.posX < w)
                            {
                                this.SetArrowPos(this.protectorArrow, TileLogic.instance.GetTile(altarTile.posX - 1, altarTile.posY));
                            }
                            else
                            {
                                this.SetArrowPos(this.protectorArrow, TileLogic.instance.GetTile(altarTile.posX, altarTile.posY + 1));
                            }
                        }
                    }
                }
                else
                {
                    // Outside the protector steps, the arrow is switched off on any frame where it
                    // is still active.
                    if (this.protectorArrow.activeSelf)
                    { this.protectorArrow.SetActive(false); }
                }

                if ((UILogic.instance.canvas.tutorialPanel.stepClassic == TutorialStepClassic.SEEDER_DIALOG) ||
                (UILogic.instance.canvas.tutorialPanel.stepClassic == TutorialStepClassic.SEEDER))
                {
                    this.timeSeeder += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
                    if (this.timeSeeder > this.maxTimeSeeder)
                    {
                        this.timeSeeder -= this.maxTimeSeeder;

                        // i hands out arrows in scan order, one per matching tile. seederArrows
                        // therefore needs at least as many entries as there are SEEDER_AVAILABLE
                        // tiles.
                        int i = 0;
                        if (TileLogic.instance.tiles != null)
                        {
                            for (int x = 0; x < TileLogic.instance.tiles.Length; ++x)
                            {
                                if (TileLogic.instance.tiles[x] != null)
                                {
                                    for (int y = 0; y < TileLogic.instance.tiles[x].Length; ++y)
                                    {
                                        if (TileLogic.instance.tiles[x][y].type == TileType.SEEDER_AVAILABLE)
                                        {
                                            this.SetArrowPos(this.seederArrows[i], TileLogic.instance.tiles[x][y]);
                                            i++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (GameObject go in this.seederArrows)
                    {
                        if (go.activeSelf)
                        { go.SetActive(false); }
                    }
                }
            }

            else if (LevelLogic.instance.IsDefendGame())
            {
                if ((UILogic.instance.canvas.tutorialPanel.stepDefend == TutorialStepDefend.PURIFY_DIALOG) ||
                (UILogic.instance.canvas.tutorialPanel.stepDefend == TutorialStepDefend.PURIFY))
                {
                    this.timePurify += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
                    if (this.timePurify > this.maxTimePurify)
                    {
                        this.timePurify -= this.maxTimePurify;

                        int i = 0;
                        if (TileLogic.instance.tiles != null)
                        {
                            for (int x = 0; x < TileLogic.instance.tiles.Length; ++x)
                            {
                                if (TileLogic.instance.tiles[x] != null)
                                {
                                    for (int y = 0; y < TileLogic.instance.tiles[x].Length; ++y)
                                    {
                                        // Same scan as for seeders, except that purify tiles for
                                        // which IsEnemyTile is true are skipped. purifyArrows
                                        // needs one entry for each tile that qualifies.
                                        if (TileLogic.instance.tiles[x][y].type == TileType.PURIFY_AVAILABLE && !TileLogic.instance.tiles[x][y].IsEnemyTile())
                                        {
                                            this.SetArrowPos(this.purifyArrows[i], TileLogic.instance.tiles[x][y]);
                                            i++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (GameObject go in this.purifyArrows)
                    {
                        if (go.activeSelf)
                        { go.SetActive(false); }
                    }
                }
            }
            
        }

        /// <summary>
        /// Each call instantiates a new arrow from damageArrowPrefab under TileLogic's transform.
        /// Nothing is created while hideUI is set.
        /// </summary>
        public void PlaceDamage(Tile t)
        {
            if (!LevelLogic.instance.hideUI)
            {
                GameObject go = Instantiate(this.damageArrowPrefab);
                go.transform.SetParent(TileLogic.instance.transform);
                this.SetArrowPos(go, t);
            }
        }
    }
}
