/*
 * Queued request for UnitLogic.FindClosest. It names the searching element and whether to search
 * enemies or friendlies. canBeBlocked false rejects blocked or heavy candidates, onlyUnits keeps
 * only units, and a range of 0 means no distance limit.
 */
using UnityEngine;

namespace Game{
	public class FindTargetElement{
		public GameElement element;
		public bool findEnemy;
		public bool canBeBlocked;
		public bool onlyUnits;
		public int range;
		
		public FindTargetElement(GameElement element, bool findEnemy, bool canBeBlocked, bool onlyUnits, int range){
			this.element = element;
			this.findEnemy = findEnemy;
			this.canBeBlocked = canBeBlocked;
			this.onlyUnits = onlyUnits;
			this.range = range;
		}
	}
}
