using System;

namespace Game {

	/// <summary>
	/// Which structures the player may build; roots alone start unlocked.
	/// </summary>
	[Serializable]
	public class UnlockedStructures {
		public bool nutrientsExtractor;  // Yep, we've unlocked the nutrient extractor!
		public bool waterExtractor;  // Nice, we've earned a building for collecting water!
		public bool barracks;  // A building for producing units!  Blagh!
		public bool seeders;  // Seeders planting more trees!  Sheesh!  Flower people!  Ugh!!!!
		public bool protector;  // A unit producing warrior that doesn't displace, it just protects our backplane.  Finally!
		public bool roots = true;  // This is available by default, card on the deck 24 / 7!
	}
}
