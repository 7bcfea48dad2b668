/*
 * Heavy unit: its speed, attack cycle, range and health come from the level config, and it damages
 * its target directly in Shoot instead of spawning a bullet.
 */
using UnityEngine;

namespace Game{
	public class Heavy : Unit{
		public override void Init(bool immediate){
			base.Init(immediate);
			
			speed = LevelLogic.instance.config.heavy_speed;
			cycle = LevelLogic.instance.config.heavy_cycle;
			// Starting time at a full cycle lets the first attack happen as soon as a target is in
			// range.
			time = cycle;
			range = LevelLogic.instance.config.heavy_range;
			type = UnitType.HEAVY;
			
			health = LevelLogic.instance.config.heavy_life;
			maxHealth = health;
			isUnit = true;
			isHeavy = true;
			UpdateHealthBar();
		}
		
		protected override void Shoot(){
			if(Utility.InCamera(transform.position)){
				UILogic.instance.PlaySound("eat");
			}
			target.TakeDamage(LevelLogic.instance.config.heavy_damagePerCycle);
		}
	}
}
