/*
 * Holds one node's state for a grid path search: wall and visited flags, a parent link for walking
 * the found route back, and start and goal distances that fCost adds together.
 */
using System.Linq;

namespace Game
{
	public class ASearch
	{
		/// <summary>
		/// Wall this instance.
		/// </summary>
		public bool wall;

		/// <summary>
		/// The visited.
		/// </summary>
		public bool visited;

		/// <summary>
		/// The parent.
		/// </summary>
		public Tile parent;

		/// <summary>
		/// The distance from start.
		/// </summary>
		public int gCost;

		/// <summary>
		/// The distance from the destination
		/// </summary>
		public int hCost;

		/// <summary>
		/// The exploring cost.
		/// </summary>
		public int fCost
		{
			get
			{
				return gCost + hCost;
			}
		}

		/// <summary>
		/// Resets every field so that a new search starts without parents or costs left over from
		/// the previous one.
		/// </summary>
		public void Init(){
			wall = false;
			visited = false;
			gCost = 0;
			hCost = 0;
			parent = null;
		}
	}
}
