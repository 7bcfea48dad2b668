/*
 * Live counts per unit kind: UnitLogic's Get methods increment them and its Pool methods decrement
 * them.
 */
using UnityEngine;

namespace Game{
	public class SpawnedUnits{
		public int darkSoldiers;
		public int darkHeavies;
		public int soldiers;
		public int heavies;
	}
}
