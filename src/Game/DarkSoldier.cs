/*
 * Defines a dark soldier unit whose stats come from the level config in Init. Each Shoot takes a
 * bullet from UnitLogic, places it at bulletTarget while keeping the bullet's own z, and hands it
 * the target, this unit as parent and the damage. Unlike DarkHeavy, the damage is left to the
 * bullet.
 */
using UnityEngine;

namespace Game{
	public class DarkSoldier : Unit{
		public override void Init(bool immediate){
			base.Init(immediate);
			
			speed = LevelLogic.instance.config.darkSoldier_speed;
			cycle = LevelLogic.instance.config.darkSoldier_cycle;
			time = cycle;
			range = LevelLogic.instance.config.darkSoldier_range;
			type = UnitType.DARK_SOLDIER;
			
			health = LevelLogic.instance.config.darkSoldier_life;
			maxHealth = health;
			isUnit = true;
			UpdateHealthBar();
		}
		
		protected override void Shoot(){
			// Whether the sound plays depends on bulletTarget's position, not the unit's.
			if(Utility.InCamera(bulletTarget.transform.position)){
				UILogic.instance.PlaySound("shoot");
			}
			Bullet b = UnitLogic.instance.GetBullet(BulletType.DARK_SOLDIER);
			b.transform.position = new Vector3(bulletTarget.transform.position.x, bulletTarget.transform.position.y, b.transform.position.z);
			b.target = target;
			b.parent = this;
			b.damage = LevelLogic.instance.config.darkSoldier_damagePerCycle;
		}
	}
}
