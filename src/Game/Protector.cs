/*
 * Runs a tile's periodic attack. Each frame while the tile is alive, unblocked and the game has
 * started, it advances a fire timer, queues a target search with the unit logic rather than
 * searching itself, and fires a bullet once the stored target is alive, in range and a full cycle
 * has passed. The parent Tile's target and lookingForTarget fields are the state it shares with
 * that queue.
 */
using Base;
using UnityEngine;

namespace Game
{
	public class Protector
		: BaseMonoBehaviour {
		public float time;
		private float searchTime;
		[HideInInspector]
		public Tile parentTile;

		private void Awake()
		{
			parentTile = GetComponent<Tile>();
			parentTile.target = null;
			parentTile.lookingForTarget = false;
			// Starting two seconds short of a cycle makes the first shot come two seconds after a
			// target is in range; with a cycle of 5, time starts at 3.
			time = LevelLogic.instance.config.protector_cycle - 2;
		}

		private void Update()
		{
			if (!parentTile.blockedBy && parentTile.alive && LevelLogic.instance.gameStarted)
			{
				time += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

				if (!parentTile.lookingForTarget)
				{
					searchTime += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

					// queue the target search instead of running it here
					if (searchTime >= LevelLogic.instance.config.unitSearchForTargetTime)
					{
						// The flag stops further enqueues until something else clears it, since
						// this script never resets it after Awake.
						parentTile.lookingForTarget = true;
						UnitLogic.instance.findTargetQueue.Enqueue(new FindTargetElement(parentTile, true, true, true, LevelLogic.instance.config.protector_range));

						searchTime = 0f;
					}
				}

				if ((parentTile.target != null) && parentTile.target.alive &&

					//Fast distance check
					Utility.GameElementDistance(parentTile, parentTile.target) <= LevelLogic.instance.config.protector_range
					)
				{
					if (time >= LevelLogic.instance.config.protector_cycle)
					{
						if (Utility.InCamera(parentTile.bulletTarget.transform.position))
						{
							UILogic.instance.PlaySound("shoot");
						}

						Shoot(parentTile.target);
						// Subtracting keeps the leftover, so the cadence doesn't drift: with a
						// cycle of 2 and time 2.03, time becomes 0.03.
						time -= LevelLogic.instance.config.protector_cycle;
					}
				}
				else
				{
					if (time > LevelLogic.instance.config.protector_cycle)
					{
						// While there is no valid target, at most one cycle is banked, so a newly
						// found target is shot at once but never twice.
						time = LevelLogic.instance.config.protector_cycle;
					}

					// Setting searchTime to the threshold makes the next frame enqueue a search at
					// once if none is pending.
					searchTime = LevelLogic.instance.config.unitSearchForTargetTime;

					parentTile.target = null;
				}
			}
		}

		private void Shoot(GameElement g)
		{
			// The PROTECTOR type fires the protector bullet; a purifier gets the PURIFY one.
			Bullet b = UnitLogic.instance.GetBullet(parentTile.type == TileType.PROTECTOR ? BulletType.PROTECTOR : BulletType.PURIFY);
			// Only x and y come from the muzzle point; the bullet keeps its own z.
			b.transform.position = new Vector3(parentTile.bulletTarget.transform.position.x,parentTile.bulletTarget.transform.position.y,b.transform.position.z);
			b.target = g;
			b.parent = parentTile;
			b.damage = LevelLogic.instance.config.protector_damagePerCycle;
		}
	}
}
