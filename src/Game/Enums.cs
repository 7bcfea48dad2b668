/*
 * Enumerations shared across the game logic: tile kinds, map layers, special placements, text
 * languages, bullet kinds, root sides and game modes.
 */
using UnityEngine;

namespace Game{
	/// <summary>
	/// Every member has an explicit number, so reordering members leaves each integer unchanged.
	/// Inserting a member means picking an unused number. The path members take 19 to 22.
	/// </summary>
	public enum TileType{
		EMPTY = 0,
		SEEDER = 1,
		SEEDER_AVAILABLE = 2,
		WATER_EXTRACTOR = 3,
		WATER_AVAILABLE = 4,
		NUTRIENT_EXTRACTOR = 5,
		NUTRIENT_AVAILABLE = 6,
		PROTECTOR = 7,
		BARRACKS = 8,
	
		SAGE = 9,
		ROOTS = 10,
		ALTAR = 11,
		DARK_ALTAR = 12,
		PURIFY = 13,
		PURIFY_AVAILABLE = 14,
		DARK_BARRACKS = 15,
		DARK_PROTECTOR = 16,
		DARK_SAGE = 17,
	
		VOID = 18,
	
		//Paths
		PATH_A = 19,
		PATH_B = 20,
		PATH_C = 21,
		PATH_D = 22
	}
	
	/// <summary>
	/// Unlike TileType, these take implicit values from 0 in declaration order, so inserting a
	/// member shifts every later member's integer.
	/// </summary>
	public enum MapLandType{
		EMPTY,
		LAND,
		VOID,
		DARK,
		
		PATH_A,
		PATH_B,
		PATH_C,
		PATH_D
	}
	
	public enum MapSpecialType{
		NONE,
		DB_FIRST,
		DB_SECOND,
		DARK_SAGE,
		DARK_PROTECTOR,
		SAGE,
		ALTAR,
		PURIFY
	}
	
	public enum TextLanguage{
		EN,
		ES,
		CH,
		JA,
		RU
	}
	
	public enum BulletType{
		SOLDIER,
		DARK_SOLDIER,
		DARK_PROTECTOR,
		PROTECTOR,
		PURIFY
	}
	
	public enum RootSide{
		LEFT,
		RIGHT,
		TOP,
		BOTTOM,
		CENTER
	}
	
	/// <summary>
	/// Three plain difficulties come first, then the defend and attack variants; implicit values
	/// run from 0 for EASY to 6 for ATTACK_HARD.
	/// </summary>
	public enum GameMode{
		EASY,
		NORMAL,
		HARD,
		
		DEFEND_NORMAL,
		DEFEND_HARD,
		
		ATTACK_NORMAL,
		ATTACK_HARD
	}
}
