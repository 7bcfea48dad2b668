/*
 * Drives an enemy barracks tile. Once the game has started and is not paused, it fills the tile's
 * progress bar over darkBarracks_cycle seconds and then spawns a unit just below itself: a
 * DarkHeavy on every darkBarracks_heavyInterval-th spawn and a DarkSoldier otherwise. When expands
 * is set, it also counts up to expandTotalTime, which Awake takes from the game mode, and then
 * turns the tile found by GetTileToExpand into another dark barracks that shares the same
 * EnemyMarker. OnDestroy lowers the marker's count again. In expanding barracks, or in EASY mode,
 * production first waits out extraTime.
 */
using UnityEngine;

namespace Game
{
    public class DarkBarracks : Base.BaseMonoBehaviour
    {
        [HideInInspector]
        public bool expands;
        [HideInInspector]
        public int interval = 1;
        [HideInInspector]
        public float extraTime = 30;
        [HideInInspector]
        public float expandTime;
        [HideInInspector]
        public float time;
        public Tile parentTile;
        /// <summary>
        /// Shared by the barracks grown from this one, so its count limits the whole group.
        /// </summary>
        public EnemyMarker enemyMarker;

        [HideInInspector]
        private float expandTotalTime;

        private void Awake()
        {
            parentTile = GetComponent<Tile>();

            switch (LevelLogic.instance.gameMode)
            {
                case GameMode.EASY:
                    expandTotalTime = LevelLogic.instance.config.expandsEasy;
                    break;
                case GameMode.NORMAL:
                    expandTotalTime = LevelLogic.instance.config.expandsNormal;
                    break;
                case GameMode.HARD:
                    expandTotalTime = LevelLogic.instance.config.expandsHard;
                    break;
                case GameMode.DEFEND_NORMAL:
                    expandTotalTime = LevelLogic.instance.config.expandsDefendNormal;
                    break;
                case GameMode.DEFEND_HARD:
                    expandTotalTime = LevelLogic.instance.config.expandsDefendHard;
                    break;
                case GameMode.ATTACK_NORMAL:
                    expandTotalTime = LevelLogic.instance.config.expandsAttackNormal;
                    break;
                case GameMode.ATTACK_HARD:
                    expandTotalTime = LevelLogic.instance.config.expandsAttackHard;
                    break;
            }
        }

        private void Update()
        {
            if (LevelLogic.instance.gameStarted && LevelLogic.instance.pauseTime <= 0)
            {
                if (expands || LevelLogic.instance.gameMode == GameMode.EASY)
                {
                    // The grace period applies only before the first spawn. The early return hides
                    // the progress bar and skips both production and expansion for this frame.
                    if (interval == 1 && extraTime > 0)
                    {
                        extraTime -= (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                        // Clamping to exactly 0 makes the extraTime > 0 test fail from the next
                        // frame on.
                        if (extraTime <= 0)
                        {
                            extraTime = 0;
                        }
                        parentTile.hasProgress = false;
                        parentTile.UpdateProgressBar();
                        return;
                    }
                }

                parentTile.hasProgress = true;
                parentTile.UpdateProgressBar();

                // A blocked or dead tile stops both the spawn timer and expansion, while the
                // progress bar stays visible.
                if (parentTile.blockedBy == null && parentTile.alive && LevelLogic.instance.gameStarted)
                {
                    time += (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                    // Fraction of the cycle done: time 4 with a 10-second cycle gives 0.4.
                    parentTile.progress = time / LevelLogic.instance.config.darkBarracks_cycle;
                    if (time >= LevelLogic.instance.config.darkBarracks_cycle)
                    {
                        // With a heavy interval of 3, spawns 3, 6, 9 and so on are heavies and all
                        // others are soldiers.
                        bool heavy = interval % LevelLogic.instance.config.darkBarracks_heavyInterval == 0;
                        if (heavy)
                        {
                            DarkHeavy darkHeavy = UnitLogic.instance.GetDarkHeavy(false);
                            // The unit is placed 0.2 units below the barracks and keeps its own z.
                            darkHeavy.transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, darkHeavy.transform.position.z);
                            darkHeavy.standingTile = parentTile;
                        }
                        else
                        {
                            DarkSoldier soldier = UnitLogic.instance.GetDarkSoldier(false);
                            soldier.transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, soldier.transform.position.z);
                            soldier.standingTile = parentTile;
                        }
                        // Subtracting rather than zeroing keeps the overshoot: time 10.03 on a
                        // 10-second cycle leaves 0.03 for the next cycle.
                        time -= LevelLogic.instance.config.darkBarracks_cycle;
                        interval++;
                    }

                    // Expansion needs a marker and runs only while the marker's count is below
                    // darkBarracks_maxExpands.
                    if (expands && enemyMarker != null && enemyMarker.count < LevelLogic.instance.config.darkBarracks_maxExpands)
                    {
                        expandTime += (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                        if (expandTime >= expandTotalTime)
                        {
                            // When no tile is found, expandTime stays at or above the limit, so
                            // the search repeats every frame until one turns up.
                            Tile tileToExpand = GetTileToExpand();
                            if (tileToExpand != null)
                            {
                                // A ROOTS tile is first turned to EMPTY, then to a dark barracks.
                                if (tileToExpand.type != TileType.EMPTY)
                                {
                                    tileToExpand.TransformTileTo(TileType.EMPTY, false);
                                }
                                tileToExpand.TransformTileTo(TileType.DARK_BARRACKS, false);
                                // The new barracks is handed this marker, so its OnDestroy lowers
                                // the same count.
                                DarkBarracks dbt = tileToExpand.GetComponent<DarkBarracks>();
                                dbt.enemyMarker = this.enemyMarker;
                                if (enemyMarker != null)
                                {
                                    enemyMarker.AddToMarker();
                                }
                                // Only the used period is removed, so any surplus counts towards
                                // the next expansion.
                                expandTime -= expandTotalTime;
                                if(LevelLogic.instance.IsClassicGame()) {
                                    dbt.ShowTrail();
                                }
                                UILogic.instance.PlaySound("expand");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans ever larger squares around the barracks and returns the first tile that is on the
        /// road, is EMPTY or ROOTS, and has a GameObject named exactly "Tile"; otherwise it returns
        /// null. Each square is walked from the side facing TileLogic's center tile. For example,
        /// with the barracks at (2,2) and the center at (5,1), auxX is 1 and auxY is -1, so the
        /// first cells tried are (3,1), (3,2), (3,3), then (2,1). Each pass covers the whole
        /// square, so inner cells are checked again. Range grows until it reaches both tilesX and
        /// tilesY.
        /// </summary>
        private Tile GetTileToExpand()
        {
            Tile t;
            int range = 1;
            int auxX = (TileLogic.instance.centerTile.posX - parentTile.posX) >= 0 ? 1 : -1;
            int auxY = (TileLogic.instance.centerTile.posY - parentTile.posY) >= 0 ? 1 : -1;
            do
            {
                for (int i = range * auxX; (auxX > 0) ? (i >= (-range)) : (i <= range); i -= auxX)
                {
                    for (int j = range * auxY; (auxY > 0) ? (j >= (-range)) : (j <= range); j -= auxY)
                    {
                        t = TileLogic.instance.GetTile(parentTile.posX + i, parentTile.posY + j);
                        if (t != null && t.inRoad && (t.type == TileType.EMPTY || t.type == TileType.ROOTS))
                        {
                            if (t.name == "Tile")
                            {
                                return t;
                            }
                        }
                    }
                }
                range++;
            } while (range < LevelLogic.instance.config.tilesX || range < LevelLogic.instance.config.tilesY);
            return null;
        }

        /// <summary>
        /// Gives back this barracks' share of the marker count when its object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (enemyMarker != null)
            {
                enemyMarker.count--;
            }
        }

        /// <summary>
        /// Plays the dark trail effect on the tile's bulletTarget unless hideUI is set; Update
        /// calls it on a newly grown barracks in classic games.
        /// </summary>
        public void ShowTrail()
        {
            if (!LevelLogic.instance.hideUI)
            {
                StartCoroutine("ShowTrailCoroutine", parentTile.bulletTarget.transform);
            }
        }

        /// <summary>
        /// Spawns the trail effect twice, three seconds apart, at the given transform.
        /// </summary>
        private System.Collections.IEnumerator ShowTrailCoroutine(Transform trans)
        {
            ParticleLogic.instance.GetDarkTrail(trans);

            yield return new WaitForSeconds(3);

            ParticleLogic.instance.GetDarkTrail(trans);
        }
    }
}
