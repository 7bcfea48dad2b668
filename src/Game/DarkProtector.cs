/*
 * Runs an enemy turret on a tile. While the tile is unblocked and alive and the game has started,
 * it queues target searches on UnitLogic's findTargetQueue and fires a DARK_PROTECTOR bullet every
 * darkProtector_cycle seconds at a live target within darkProtector_range. Without such a target,
 * it drops the target, caps the shot timer and asks for a new search at once.
 */
using UnityEngine;

namespace Game
{
    public class DarkProtector : Base.BaseMonoBehaviour
    {
        [HideInInspector]
        public Tile parentTile;
        public float time;
        private float searchTime;

        private void Awake()
        {
            parentTile = GetComponent<Tile>();
            parentTile.target = null;
            parentTile.lookingForTarget = false;
            // The timer starts two seconds short of protector_cycle rather than at zero, which
            // shortens the wait for the first shot.
            time = LevelLogic.instance.config.protector_cycle - 2;
        }

        private void Update()
        {
            if (parentTile.blockedBy == null && parentTile.alive && LevelLogic.instance.gameStarted)
            {
                time += (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;

                // A new search is queued only when none is marked as pending, and then at most
                // once per unitSearchForTargetTime.
                if (!parentTile.lookingForTarget)
                {
                    searchTime += (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                    if (searchTime >= LevelLogic.instance.config.unitSearchForTargetTime)
                    {
                        parentTile.lookingForTarget = true;
                        UnitLogic.instance.findTargetQueue.Enqueue(new FindTargetElement(parentTile, false, true, true, LevelLogic.instance.config.darkProtector_range));
                        searchTime = 0;
                    }
                }

                if (parentTile.target != null && parentTile.target.alive && Utility.GameElementDistance(parentTile, parentTile.target) <= LevelLogic.instance.config.darkProtector_range)
                {
                    if (time >= LevelLogic.instance.config.darkProtector_cycle)
                    {
                        if (Utility.InCamera(parentTile.bulletTarget.transform.position))
                        {
                            UILogic.instance.PlaySound("shoot");
                        }
                        Shoot(parentTile.target);
                        // Subtracting keeps the overshoot for the next shot.
                        time -= LevelLogic.instance.config.darkProtector_cycle;
                    }
                }
                else
                {
                    // Capping the timer lets the next target be shot at once without banking extra
                    // shots. After 10 idle seconds with a 1.5-second cycle, time is 1.5, so one
                    // shot fires and time returns to 0.
                    if (time > LevelLogic.instance.config.darkProtector_cycle)
                    {
                        time = LevelLogic.instance.config.darkProtector_cycle;
                    }
                    // Setting searchTime to the threshold makes the next frame queue a search
                    // immediately, if none is pending.
                    searchTime = LevelLogic.instance.config.unitSearchForTargetTime;
                    parentTile.target = null;
                }
            }
        }

        /// <summary>
        /// Takes a bullet from UnitLogic, starts it at the tile's bulletTarget position with the
        /// bullet's own z, and gives it the target, this tile as parent and the per-cycle damage.
        /// </summary>
        void Shoot(GameElement g)
        {
            Bullet b = UnitLogic.instance.GetBullet(BulletType.DARK_PROTECTOR);
            b.transform.position = new Vector3(parentTile.bulletTarget.transform.position.x, parentTile.bulletTarget.transform.position.y, b.transform.position.z);
            b.target = g;
            b.parent = parentTile;
            b.damage = LevelLogic.instance.config.darkProtector_damagePerCycle;

        }
    }
}
