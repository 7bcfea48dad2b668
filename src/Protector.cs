/*
 * Tracks where a dark barracks' protector stands on the tile grid and how it spreads to nearby
 * road tiles. The constructor chooses a starting tile, Expand appends further positions, and
 * ActualPosition returns the newest one. Finish must follow construction and each expansion. The
 * first call marks the protector built, and later calls clear the expanding flags so that the next
 * Expand is accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class ArrayPosition
{
	public int i,j;
	public ArrayPosition()
	{
		i = 0;
		j = 0;
	}
	public ArrayPosition(int i, int j)
	{
		this.i = i;
		this.j = j;
	}
};
/// <summary>
/// Positions grow by one entry per accepted Expand. The expandedTimes and expandedAttack counters
/// together equal the list's length.
/// </summary>
public class Protector {
	List<ArrayPosition> positions = new List<ArrayPosition>();
	public int expandedTimes = 1;
	public int expandedAttack = 0;
	public DarkBarracks darkBarracks;
	public bool built = false;
	public bool expanding = false;
	public bool expandingAttack = false;

	/// <summary>
	/// Compares two candidates and keeps the one closer to the barracks. The first is the nearest
	/// empty, connected tile anywhere on the grid. The second is a road tile near a point six tiles
	/// from the barracks toward the center on each axis that differs. For example, with the
	/// barracks at (10,10) and the center at (20,10), the target is (16,10); the first candidate
	/// wins ties.
	/// </summary>
	public Protector(DarkBarracks db)
	{
		ArrayPosition second = null, first = new ArrayPosition();
		Game.Tile tile = null;
		float shortestDist = 100, secondDist = 100;

		darkBarracks = db;

		//Nearest
		for(int i=0; i<TileLogic.instance.tiles.Length && !built; i++)
		{
			for(int j=0; j<TileLogic.instance.tiles[i].Length && !built; j++)
			{				
				tile = TileLogic.instance.GetTile(i, j);
				if(tile!=null && tile.IsConnected(true) && tile.type == Game.TileType.EMPTY)
				{
					float newDist = Mathf.Sqrt(Mathf.Pow((i-db.parentTile.posX),2) + Mathf.Pow((j-db.parentTile.posY),2));
					if(newDist < shortestDist)
					{
						shortestDist = newDist;
						first.i = i;
						first.j = j;
					}
				}				
			}
		}
		//Second positions
		Game.Tile centerTile = TileLogic.instance.centerTile;
		Game.Tile enemyTile = db.parentTile;
		int x = enemyTile.posX + (centerTile.posX==enemyTile.posX? 0 : (centerTile.posX>enemyTile.posX? 6 : -6));
		int z = enemyTile.posY + (centerTile.posY==enemyTile.posY? 0 : (centerTile.posY>enemyTile.posY? 6 : -6));
		second = GetValidPositionOrigin(new ArrayPosition(x, z));
		secondDist = Mathf.Sqrt(Mathf.Pow((second.i-db.parentTile.posX),2) + Mathf.Pow((second.j-db.parentTile.posY),2));

		if(secondDist < shortestDist)
			positions.Add(second);
		else
			positions.Add(first);
	}

	public ArrayPosition ActualPosition {
		// Always the last entry added. Initially the index is 1+0-1=0, and after one normal
		// expansion it is 2+0-1=1.
		get{ return positions[expandedTimes+expandedAttack-1]; }
	}
	/// <summary>
	/// Keeps the position if it is an empty road tile. Otherwise it scans the surrounding 3x3 block
	/// row by row and stops at the first empty road tile it finds.
	/// </summary>
	ArrayPosition GetValidPositionOrigin(ArrayPosition position)
	{
		ArrayPosition newPosition = new ArrayPosition();
		int size = 1;
		bool found = false;
		newPosition.i = position.i;
		newPosition.j = position.j;
		Game.Tile tile = TileLogic.instance.GetTile(newPosition.i, newPosition.j);
		if(tile==null || tile.type != Game.TileType.EMPTY || !tile.inRoad)
		{
			for(int i = -size; i<=size && !found; ++i)
			{
				for(int j = -size; j<=size ; ++j)
				{
					newPosition.i = position.i + i;
					newPosition.j = position.j + j;

					tile = TileLogic.instance.GetTile(newPosition.i, newPosition.j);
					if(tile!=null && tile.type == Game.TileType.EMPTY && tile.inRoad)
					{
						found = true;
						break;
					}
				}
			}
		}
		return newPosition;
	}

	/// <summary>
	/// With a single enemy marker it answers true only when the barracks interval exceeds 2 and no
	/// expansion has happened yet. Otherwise it is true while the marker count exceeds
	/// expandedTimes; for example, 3 markers and 2 expansions give true.
	/// </summary>
	public bool HasLessOffspring()
	{
		if(darkBarracks.enemyMarker.count == 1)
		{
			if(darkBarracks.interval > 2 && expandedTimes == 1)
				return true;
		}
		else if(darkBarracks.enemyMarker.count>expandedTimes)
			return true;

		return false;
	}

	/// <summary>
	/// Ignored while a previous expansion has not been finished. It searches rings at distances 1
	/// and 2 in eight directions around each normal position, and newPosition.i staying 0 is taken
	/// to mean nothing was found yet. A warTree expansion counts as an attack and raises
	/// expandingAttack.
	/// </summary>
	public void Expand(bool warTree = false)
	{
		int maxRadius = 3;
		ArrayPosition newPosition = new ArrayPosition();

		if(!expanding)
		{
			expanding = true;

			for(int i = 1; i < maxRadius && newPosition.i == 0; ++i)
			{
				for(int j = 0; j < expandedTimes && newPosition.i == 0; ++j )
				{
					ArrayPosition pos = positions[j];
					Tile[] tile = new Tile[8];
					tile[0] = TileLogic.instance.GetTile(pos.i - i, pos.j);
					tile[1] = TileLogic.instance.GetTile(pos.i, pos.j + i);
					tile[2] = TileLogic.instance.GetTile(pos.i + i, pos.j);
					tile[3] = TileLogic.instance.GetTile(pos.i, pos.j - i);
					tile[4] = TileLogic.instance.GetTile(pos.i - i, pos.j + i);
					tile[5] = TileLogic.instance.GetTile(pos.i + i, pos.j + i);
					tile[6] = TileLogic.instance.GetTile(pos.i + i, pos.j - i);
					tile[7] = TileLogic.instance.GetTile(pos.i - i, pos.j - i);
					for(int y=0; y<tile.Length; ++y)
					{
						Tile t = tile[y];
						if(t!=null && t.type == TileType.EMPTY && t.inRoad)
						{
							newPosition.i = t.posX;
							newPosition.j = t.posY;
							break;
						}
					}
				}
			}

			positions.Add( newPosition );

			if(!warTree)
				expandedTimes++;
			else
			{
				expandedAttack++;
				expandingAttack = true;
			}
		}
	}
	/// <summary>
	/// The first call only marks the protector built. Each later call ends the current expansion.
	/// </summary>
	public void Finish()
	{
		if(!built)
		{			
			built = true;
		}
		else if(expanding)
		{
			expanding = false;
			expandingAttack = false;
		}
	}
}
