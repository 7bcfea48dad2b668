using System;

namespace Game {

	/// <summary>
	/// Resources a ring of tiles yields by itself, apart from any gained by movement.
	/// </summary>
	[Serializable]
	public class MapResources {
		public float seeds;  // The amount of seeds that the ring provides (not from movement)
		public float water;  // The amount of water that the ring provides (not from movement)
		public float nutrients;  // The amount of nutrients that the ring provides (not from movement)
	}

	[Serializable]
	public class ResourceRing {
		/// <summary>
		/// Size counts tiles in the ring.
		/// </summary>
		public int size;  // The number of tiles in the ring
		public MapResources resources = new MapResources();  // The resources that the ring can provide
	}
}
