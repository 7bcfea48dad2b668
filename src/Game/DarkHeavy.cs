/*
 * Defines a heavy dark unit. After the base Init, it takes its speed, cycle, range and life from
 * the level config, and each Shoot damages the target directly, with no bullet.
 */
using UnityEngine;

namespace Game{
	public class DarkHeavy : Unit{
		public override void Init(bool immediate){
			base.Init(immediate);
			
			speed = LevelLogic.instance.config.darkHeavy_speed;
			cycle = LevelLogic.instance.config.darkHeavy_cycle;
			time = cycle;
			range = LevelLogic.instance.config.darkHeavy_range;
			type = UnitType.DARK_HEAVY;
			
			health = LevelLogic.instance.config.darkHeavy_life;
			maxHealth = health;
			isUnit = true;
			isHeavy = true;
			UpdateHealthBar();
		}
		
		protected override void Shoot(){
			// The sound plays only when this unit is on screen, but the damage always lands.
			if(Utility.InCamera(transform.position)){
				UILogic.instance.PlaySound("eat");
			}
			target.TakeDamage(LevelLogic.instance.config.darkHeavy_damagePerCycle);
		}
	}
}
