/*
 * Plain data for a tile's grid position, type, ring, quadrant and name.
 */
namespace Game
{
	public class TileInfo
	{
		public int posX;
		public int posY;
		public TileType type;
		public bool darkTile;
		public int ring;
		public int quadrant = 4;
		public string name = string.Empty;
	}
}
