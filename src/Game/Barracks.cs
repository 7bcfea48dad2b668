/*
 * Spawns units from a tile on a fixed cycle once the game has started. Time builds up each frame
 * and drives the tile's progress bar. Each full cycle spawns a soldier, or a heavy unit on every
 * barracks_heavyInterval-th cycle in attack games. Nothing advances while the tile is blocked or
 * not alive.
 */
using UnityEngine;
using Base;

namespace Game
{
    public class Barracks : BaseMonoBehaviour
    {
        public float time;
        [HideInInspector] public int interval = 1;
        Tile parentTile;

        void Awake ()
        {
            // Needs a Tile component on the same GameObject, because Update reads it every frame.
            parentTile = GetComponent<Tile>();
        }

        void Update()
        {
            if (!parentTile.blockedBy && parentTile.alive && LevelLogic.instance.gameStarted)
            {
                time += LevelLogic.instance.gameStarted ? Time.deltaTime : 0f;
                parentTile.progress = time / LevelLogic.instance.config.barracks_cycle;
                parentTile.UpdateProgressBar();
                if (time >= LevelLogic.instance.config.barracks_cycle)
                {
                    // interval starts at 1, so with a heavy interval of 3, cycles 3, 6 and 9 are
                    // heavy. Outside attack games those cycles spawn soldiers.
                    bool isHeavy = interval % LevelLogic.instance.config.barracks_heavyInterval == 0;
                    if (isHeavy && LevelLogic.instance.IsAttackGame())
                    {
                        Heavy heavy = UnitLogic.instance.GetHeavy(false);
                        // The unit appears just below the barracks and keeps its own z, so its
                        // draw depth stays the same.
                        heavy.transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, heavy.transform.position.z);
                        heavy.standingTile = parentTile;
                    }
                    else
                    {
                        Soldier soldier = UnitLogic.instance.GetSoldier(false);
                        soldier.transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, soldier.transform.position.z);
                        soldier.standingTile = parentTile;
                    }

                    // Subtracting the cycle keeps the overshoot instead of discarding it. With a
                    // cycle of 10 and time 10.3, the next cycle starts at 0.3.
                    time -= LevelLogic.instance.config.barracks_cycle;
                    interval++;
                }
            }
        }
    }
}
