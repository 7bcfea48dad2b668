/*
 * Ranged unit: it takes its stats from the level config and attacks by drawing a pooled bullet
 * aimed at its target.
 */
using UnityEngine;

namespace Game{
	public class Soldier : Unit{
		public override void Init(bool immediate){
			base.Init(immediate);
			
			speed = LevelLogic.instance.config.soldier_speed;
			cycle = LevelLogic.instance.config.soldier_cycle;
			// Starting time at a full cycle lets the first shot fire as soon as a target is in
			// range.
			time = cycle;
			range = LevelLogic.instance.config.soldier_range;
			type = UnitType.SOLDIER;
			
			health = LevelLogic.instance.config.soldier_life;
			maxHealth = health;
			isUnit = true;
			UpdateHealthBar();
		}
		
		protected override void Shoot(){
			// The sound plays only when this soldier's own bulletTarget point is on screen.
			if(Utility.InCamera(bulletTarget.transform.position)){
				UILogic.instance.PlaySound("shoot");
			}
			Bullet b = UnitLogic.instance.GetBullet(BulletType.SOLDIER);
			// The bullet starts at this soldier's own bulletTarget point and keeps whatever z it
			// already had.
			b.transform.position = new Vector3(bulletTarget.transform.position.x, bulletTarget.transform.position.y, b.transform.position.z);
			b.target = target;
			// Parent and damage are set on every shot because pooled bullets are reused between
			// shooters.
			b.parent = this;
			b.damage = LevelLogic.instance.config.soldier_damagePerCycle;
		}
	}
}
