/*
 * Builds a level's tile grid from colour-coded textures, then places resources on it. Generate
 * starts the GenerateMap coroutine. It parses a quadrant texture once, and a land and a special
 * texture chosen by game mode. It stamps the fixed tiles and gives every tile a ring and a
 * quadrant relative to the centre. It then places water, nutrients and seeders by random search,
 * rebuilding from scratch whenever a placement finds no valid tile. Results appear in
 * generatedTiles and sageTile once generating turns false, and Clear drops all state so the next
 * run reparses every texture.
 */
namespace Game {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Core;
	using Base;

	public class MapGenerator : BaseMonoBehaviour {

		/// <summary>
		/// Each pixel gives the quadrant of the matching tile, 0 to 3 or 4 for none; the texture
		/// must be at least tilesX by tilesY because SetTileQuadrantsAndRings indexes it with the
		/// configured sizes.
		/// </summary>
		public Texture2D quadrantMap;
		/// <summary>
		/// One land and special pair per game mode; GenerateMap parses only the pair for the
		/// current mode, and each must cover the configured grid since GenerateFixedTiles indexes
		/// them with the config sizes.
		/// </summary>
		public Texture2D landEasyMap;
		public Texture2D specialEasyMap;
		public Texture2D landNormalMap;
		public Texture2D specialNormalMap;
		public Texture2D landHardMap;
		public Texture2D specialHardMap;
		public Texture2D defendLandNormalMap;
		public Texture2D defendSpecialNormalMap;
		public Texture2D defendLandHardMap;
		public Texture2D defendSpecialHardMap;
		public Texture2D attackLandNormalMap;
		public Texture2D attackSpecialNormalMap;
		public Texture2D attackLandHardMap;
		public Texture2D attackSpecialHardMap;

		/// <summary>
		/// Kept across runs until Clear, so the quadrant texture is parsed only once.
		/// </summary>
		private int[][] qMap;
		private MapLandType[][] lMap;
		private MapSpecialType[][] sMap;
		/// <summary>
		/// Indexed [x][y] and refilled with fresh TileInfo objects on every attempt.
		/// </summary>
		private TileInfo[][] tiles;
		/// <summary>
		/// Set by GenerateResourceTiles when a placement finds no tile; GenerateMap rebuilds while
		/// it is true.
		/// </summary>
		private bool failed;
		private TileInfo centerTile;
		/// <summary>
		/// True from Generate until GenerateMap ends; generatedTiles and sageTile are only complete
		/// once it turns false.
		/// </summary>
		[HideInInspector]
		public bool generating;
		/// <summary>
		/// Every tile that ends with a non-empty type, the dark flag or a name.
		/// </summary>
		[HideInInspector]
		public List<TileInfo> generatedTiles;
		/// <summary>
		/// The sage chosen for this level; its type is reset to EMPTY only after all resources are
		/// placed.
		/// </summary>
		[HideInInspector]
		public TileInfo sageTile;
		/// <summary>
		/// Origin for ring distances and for the quadrant offset; every branch of
		/// GenerateFixedTiles sets it to centerTile.
		/// </summary>
		private TileInfo pivotTile;
		/// <summary>
		/// Resource quotas and ring sizes for the current mode; SetTileQuadrantsAndRings reads the
		/// sizes of the first two entries.
		/// </summary>
		private List<ResourceRing> rings;
		/// <summary>
		/// Tiles bucketed by [ring][quadrant], 2 by 4, used as random starting points for the
		/// resource search.
		/// </summary>
		private List<TileInfo>[][] ringQuadrantTiles;

		#region PUBLIC

		/// <summary>
		/// The coroutine is started by name; read the results only after generating turns false.
		/// </summary>
		public void Generate () {
            generating = true;
			StartCoroutine("GenerateMap");
		}

		#endregion

		#region GENERATE AND CLEAR

		/// <summary>
		/// Picks textures and ring quotas by game mode, then repeats grid build, fixed tiles and
		/// resource placement until one pass ends without a failure.
		/// </summary>
		private IEnumerator GenerateMap () {
			int tilesX = LevelLogic.instance.config.tilesX;
			int tilesY = LevelLogic.instance.config.tilesY;

			// QUADRANTS
			if (qMap == null) {
				// The quadrant texture is shared by all modes, so it is parsed only on the first
				// run after a Clear.
				qMap = ReadQuadrantMap (quadrantMap);
			}
				
			// TILE MAP
			if (LevelLogic.instance.gameMode == GameMode.EASY) {
				// Easy has its own ring quotas; normal and hard share one list, and the defend and
				// attack modes each share one list across both difficulties.
				lMap = ReadLandMap (landEasyMap);
				sMap = ReadSpecialMap (specialEasyMap);
				rings = LevelLogic.instance.config.tiles_ringsEasyResources;
			} else if (LevelLogic.instance.gameMode == GameMode.NORMAL) {
				lMap = ReadLandMap (landNormalMap);
				sMap = ReadSpecialMap (specialNormalMap);
				rings = LevelLogic.instance.config.tiles_ringsResources;
			} else if (LevelLogic.instance.gameMode == GameMode.HARD) {
				lMap = ReadLandMap (landHardMap);
				sMap = ReadSpecialMap (specialHardMap);
				rings = LevelLogic.instance.config.tiles_ringsResources;
			} else if (LevelLogic.instance.gameMode == GameMode.DEFEND_NORMAL) {
				lMap = ReadLandMap (defendLandNormalMap);
				sMap = ReadSpecialMap (defendSpecialNormalMap);
				rings = LevelLogic.instance.config.tiles_ringsDefendResources;
			} else if (LevelLogic.instance.gameMode == GameMode.DEFEND_HARD) {
                lMap = ReadLandMap(defendLandHardMap);
                sMap = ReadSpecialMap(defendSpecialHardMap);
                rings = LevelLogic.instance.config.tiles_ringsDefendResources;
            } else if (LevelLogic.instance.gameMode == GameMode.ATTACK_NORMAL) {
				rings = LevelLogic.instance.config.tiles_ringsAttackResources;
                lMap = ReadLandMap(attackLandNormalMap);
                sMap = ReadSpecialMap(attackSpecialNormalMap);
			} else if (LevelLogic.instance.gameMode == GameMode.ATTACK_HARD) {
                rings = LevelLogic.instance.config.tiles_ringsAttackResources;
                lMap = ReadLandMap(attackLandHardMap);
                sMap = ReadSpecialMap(attackSpecialHardMap);
            }



           
			// Each attempt starts from a new grid, so tiles stamped by a failed attempt never
			// carry over; the loop ends only when a pass sets no failure.
			do {
                tiles = new TileInfo[tilesX][];
                for (int x = 0; x < tilesX; x++) {
					tiles [x] = new TileInfo[tilesY];
					for (int y = 0; y < tilesY; y++) {
						tiles [x] [y] = new TileInfo ();
						tiles [x] [y].posX = x;
						tiles [x] [y].posY = y;
					}
				}
				failed = false;
				// Fixed tiles must come first: they set the pivot and the ring and quadrant
				// buckets the search draws from, and the placed sage, paths and surround resources
				// feed its distance rules.
				GenerateFixedTiles ();

				if (LevelLogic.instance.IsClassicGame ()) {
					// Only classic games confine each resource to its drawn ring and quadrant;
					// defend and attack games use the buckets just as starting points. Yielding
					// the nested coroutine waits until it finishes.
					yield return StartCoroutine ("GenerateResourceTiles", true);
				} else if (LevelLogic.instance.IsDefendGame ()) {
					yield return StartCoroutine ("GenerateResourceTiles", false);
				} else if (LevelLogic.instance.IsAttackGame ()) {
					yield return StartCoroutine ("GenerateResourceTiles", false);
				}

				if (failed) {
					Debug.Log ("Failed Generating Resources");
				}
			} while (failed);
			// The level raises the sage in its intro, so it is handed on untyped.
			sageTile.type = TileType.EMPTY;
	

            // Named DB tiles keep type EMPTY, so the name check is what brings them into the list.
            generatedTiles = new List<TileInfo>();

            //Populate map list
            for (int x = 0; x < tilesX; x++)
            {
                for (int y = 0; y < tilesY; y++)
                {
                    TileInfo tile = tiles[x][y];
                    if (tile.type != TileType.EMPTY || tile.darkTile || tile.name != string.Empty)
                    {
                        generatedTiles.Add(tile);
                    }
                }
            }

            
            generating = false;
		}

		/// <summary>
		/// Nulls every generated field, including the cached quadrant map, so the next Generate
		/// parses all textures again.
		/// </summary>
		public void Clear () {
			qMap = null;
			lMap = null;
			sMap = null;
			tiles = null;
            sageTile = null;
            pivotTile = null;
			rings = null;
			generatedTiles = null;
			ringQuadrantTiles = null;
		}

		#endregion
	

		#region MAPS

		/// <summary>
		/// GetPixels returns rows bottom to top, so pixel (x, y) sits at y * width + x with y
		/// counting up from the bottom edge. Each channel is compared with 0.5, reading the colour
		/// as one of eight RGB cube corners; transparent pixels, white, yellow, magenta, cyan and
		/// any channel exactly at 0.5 give 4.
		/// </summary>
		private int[][] ReadQuadrantMap (Texture2D map) {
			int tilesX = map.width;
			int tilesY = map.height;
			int[][] result = new int[tilesX][];

			Color[] pixels = map.GetPixels ();
			for (int x = 0; x < tilesX; x++) {
				result [x] = new int[tilesY];
				for (int y = 0; y < tilesY; y++) {
					Color pixel = pixels [y * tilesX + x];
					int value = 4; // EXAMPLE: NONE IS 4

					if (pixel.a > 0.5f) {
                        if (pixel.r > 0.5f && pixel.g > 0.5f && pixel.b > 0.5f) { //white -> 4
                            value = 4;
                        } else if (pixel.r < 0.5f && pixel.g > 0.5f && pixel.b < 0.5f) { //green -> 0 (NORD_EAST)
                            value = 0;
                        } else if (pixel.r < 0.5f && pixel.g < 0.5f && pixel.b < 0.5f) { //black -> 1 (NORD_WEST)
                            value = 1;
                        } else if (pixel.r > 0.5f && pixel.g < 0.5f && pixel.b < 0.5f) { //red -> 2 (SOUTH_WEST)
                            value = 2;
                        } else if (pixel.r < 0.5f && pixel.g < 0.5f && pixel.b > 0.5f) { //blue -> 3 (SOUTH_EAST)
                            value = 3;
                        } else if (pixel.r > 0.5f && pixel.g > 0.5f && pixel.b < 0.5f) { //yellow -> 4
                            value = 4;
                        } else if (pixel.r > 0.5f && pixel.g < 0.5f && pixel.b > 0.5f) { //magenta -> 4
                            value = 4;
                        } else if (pixel.r < 0.5f && pixel.g > 0.5f && pixel.b > 0.5f) { //cyan -> 4
                            value = 4;
                        }
                    }

                    result [x] [y] = value;
				}
			}

			return result;
		}

		/// <summary>
		/// Same decoding as ReadQuadrantMap; transparent and unmatched pixels give EMPTY, the same
		/// as green.
		/// </summary>
		private MapLandType[][] ReadLandMap (Texture2D map) {
			int tilesX = map.width;
			int tilesY = map.height;
			MapLandType[][] result = new MapLandType[tilesX][];

			Color[] pixels = map.GetPixels ();
			for (int x = 0; x < tilesX; x++) {
				result [x] = new MapLandType[tilesY];
				for (int y = 0; y < tilesY; y++) {
					Color pixel = pixels [y * tilesX + x];
					MapLandType value = MapLandType.EMPTY;

					if (pixel.a > 0.5f) {
						if (pixel.r > 0.5f && pixel.g > 0.5f && pixel.b > 0.5f) { //white
							value = MapLandType.VOID;
						} else if (pixel.r < 0.5f && pixel.g > 0.5f && pixel.b < 0.5f) { //green
							value = MapLandType.EMPTY;
						} else if (pixel.r < 0.5f && pixel.g < 0.5f && pixel.b < 0.5f) { //black
							value = MapLandType.DARK;
						} else if (pixel.r > 0.5f && pixel.g < 0.5f && pixel.b < 0.5f) { //red
							value = MapLandType.PATH_A;
						} else if (pixel.r < 0.5f && pixel.g < 0.5f && pixel.b > 0.5f) { //blue
							value = MapLandType.PATH_B;
						} else if (pixel.r > 0.5f && pixel.g > 0.5f && pixel.b < 0.5f) { //yellow
							value = MapLandType.PATH_C;
                        } else if (pixel.r > 0.5f && pixel.g < 0.5f && pixel.b > 0.5f) { // magenta
							value = MapLandType.PATH_D;
						} else if (pixel.r < 0.5f && pixel.g > 0.5f && pixel.b > 0.5f) { // cyan
							value = MapLandType.LAND;
						}
					}

					result [x] [y] = value;
				}
			}

			return result;
		}

		/// <summary>
		/// Same decoding for special markers; transparent, black and unmatched pixels give NONE.
		/// </summary>
		private MapSpecialType[][] ReadSpecialMap (Texture2D map) {
			int tilesX = map.width;
			int tilesY = map.height;
			MapSpecialType[][] result = new MapSpecialType[tilesX][];

			Color[] pixels = map.GetPixels ();
			for (int x = 0; x < tilesX; x++) {
				result [x] = new MapSpecialType[tilesY];
				for (int y = 0; y < tilesY; y++) {
					Color pixel = pixels [y * tilesX + x];
					MapSpecialType value = MapSpecialType.NONE;

					if (pixel.a > 0.5f) {
						if (pixel.r > 0.5f && pixel.g > 0.5f && pixel.b > 0.5f) { //white
							value = MapSpecialType.SAGE;
						} else if (pixel.r < 0.5f && pixel.g > 0.5f && pixel.b < 0.5f) { //green
							value = MapSpecialType.DARK_SAGE;
						} else if (pixel.r < 0.5f && pixel.g < 0.5f && pixel.b < 0.5f) { //black
							value = MapSpecialType.NONE;
						} else if (pixel.r > 0.5f && pixel.g < 0.5f && pixel.b < 0.5f) { //red
							value = MapSpecialType.ALTAR;
						} else if (pixel.r < 0.5f && pixel.g < 0.5f && pixel.b > 0.5f) { //blue
							value = MapSpecialType.PURIFY;
						} else if (pixel.r > 0.5f && pixel.g > 0.5f && pixel.b < 0.5f) { //yellow
							value = MapSpecialType.DB_FIRST;
						} else if (pixel.r > 0.5f && pixel.g < 0.5f && pixel.b > 0.5f) { // magenta
							value = MapSpecialType.DB_SECOND;
						} else if (pixel.r < 0.5f && pixel.g > 0.5f && pixel.b > 0.5f) { // cyan
							value = MapSpecialType.DARK_PROTECTOR;
						}
					}

					result [x] [y] = value;
				}
			}

			return result;
		}

		#endregion


		#region TILES GENERATION PROCEDURES

		/// <summary>
		/// Bounds come from the configured grid size, not the array; it returns null outside the
		/// grid or before one exists, which lets neighbour scans step past the edges.
		/// </summary>
		private TileInfo GetTile (int x, int y) {
			if (tiles != null && x >= 0 && x < LevelLogic.instance.config.tilesX && y >= 0 && y < LevelLogic.instance.config.tilesY) {
				return tiles [x] [y];
			}
			return null;
		}

		/// <summary>
		/// Type changes are one-way: EMPTY never overwrites a type, and PATH_A to PATH_D and VOID
		/// are never overwritten. The dark flag can only be set, and an empty name keeps the old
		/// one. For example, a SAGE tile given SEEDER_AVAILABLE becomes a seeder, but given EMPTY
		/// stays SAGE and only takes the name. The tile must not be null.
		/// </summary>
		private void ChangeTile (TileInfo tile, TileType t, bool darkTile, string name) {
			if (t != TileType.EMPTY && tile.type != TileType.PATH_A && tile.type != TileType.PATH_B && tile.type != TileType.PATH_C && tile.type != TileType.PATH_D && tile.type != TileType.VOID) {
				tile.type = t;
			}
			if(darkTile)
				tile.darkTile = darkTile;
			if (name != string.Empty) {
				tile.name = name;
			}
		}

		/// <summary>
		/// Ring comes from straight-line distance to pivotTile, and quadrant from qMap shifted by
		/// the pivot-to-centre offset. With the pivot at the centre, the offset is zero and qMap is
		/// read cell for cell.
		/// </summary>
		private void SetTileQuadrantsAndRings () {
			int offsetX = pivotTile.posX - centerTile.posX;
			int offsetY = pivotTile.posY - centerTile.posY;

			ringQuadrantTiles = new List<TileInfo>[2][];
			for (int r = 0; r < 2; r++) {
				ringQuadrantTiles [r] = new List<TileInfo>[4];

				for (int q = 0; q < 4; q++) {
					ringQuadrantTiles [r] [q] = new List<TileInfo> ();
				}
			}

			for (int x = 0; x < LevelLogic.instance.config.tilesX; x++) {
				for (int y = 0; y < LevelLogic.instance.config.tilesY; y++) {
					TileInfo tile = tiles [x] [y];

					int posX = tile.posX - pivotTile.posX;
					int posY = tile.posY - pivotTile.posY;
					Vector2 vector = new Vector2 (posX, posY);
					// Example with ring sizes 4 and 3: a tile 3 right and 4 up of the pivot is 5
					// away, past 4 but within 7, so ring 1. Tiles beyond both rings get ring 0 as
					// well.
					if (vector.magnitude <= rings [0].size) {
						tile.ring = 0;
					} else if (vector.magnitude <= rings [0].size + rings [1].size) {
						tile.ring = 1;
					} else {
						tile.ring = 0;
					}

					// Cells whose shifted position leaves the map get quadrant 4.
					if (x - offsetX >= 0 && y - offsetY >= 0 && x - offsetX < LevelLogic.instance.config.tilesX && y - offsetY < LevelLogic.instance.config.tilesY) {
						tile.quadrant = qMap [x - offsetX] [y - offsetY];
					} else {
						tile.quadrant = 4;
					}

					// Quadrant 4 tiles go into no bucket, so they never serve as search starts.
					if (tile.quadrant != 4) {
						ringQuadrantTiles [tile.ring] [tile.quadrant].Add (tile);
					}
				}
			}
		}

		/// <summary>
		/// Applies lMap, then sMap, picks the sage and pivot, and only then calls
		/// SetTileQuadrantsAndRings, which needs pivotTile set.
		/// </summary>
		private void GenerateFixedTiles () {
			int tilesX = LevelLogic.instance.config.tilesX;
			int tilesY = LevelLogic.instance.config.tilesY;

			//WE FORCE AN ALTERNATE NUMBER OF TILES AROUND CENTER TILE FOR CENTERING
			int centerTileX = Mathf.CeilToInt (tilesX / 2) * 2;
			// tilesX / 2 is integer division, so CeilToInt rounds nothing: 21 tiles give 21 / 2 =
			// 10, times 2 is 20, halved is 10, and 20 tiles also give 10. The centre is floor(size
			// / 2) on each axis.
			int centerTileY = Mathf.CeilToInt (tilesY / 2) * 2;
			int centerX = centerTileX / 2;
			int centerY = centerTileY / 2;

			centerTile = GetTile (centerX, centerY);

			for (int x = 0; x < tilesX; x++) {
				for (int y = 0; y < tilesY; y++) {
					// VOID and path pixels set the type, DARK only raises the dark flag and LAND
					// only sets the name Land; green and transparent cells are left as they are.
					switch (lMap [x] [y]) {
					case MapLandType.VOID:
						ChangeTile (GetTile (x, y), TileType.VOID, false, string.Empty);
						break;
					case MapLandType.DARK:
						ChangeTile	(GetTile (x, y), TileType.EMPTY, true, string.Empty);
						break;
					case MapLandType.LAND:
						ChangeTile (GetTile (x, y), TileType.EMPTY, false, "Land");
						break;
					case MapLandType.PATH_A:
						ChangeTile (GetTile (x, y), TileType.PATH_A, false, string.Empty);
						break;
					case MapLandType.PATH_B:
						ChangeTile (GetTile (x, y), TileType.PATH_B, false, string.Empty);
						break;
					case MapLandType.PATH_C:
                        ChangeTile(GetTile(x, y), TileType.PATH_C, false, string.Empty);
						break;
					case MapLandType.PATH_D:
						ChangeTile (GetTile (x, y), TileType.PATH_D, false, string.Empty);
						break;
					}
				}
			}

            // Sages are gathered column by column from x = 0, bottom to top within each column,
            // which decides which one is index 0.
            List<TileInfo> tmpSageList = new List<TileInfo>();
            // Running counters give each altar and DB tile a unique name suffix, e.g.
            // Tile_ALTAR_0, Tile_ALTAR_1.
            int dbCount1 = 0;
            int dbCount2 = 0;
            int altarCount = 0;
            for (int x = 0; x < tilesX; x++) {
				for (int y = 0; y < tilesY; y++) {
					switch (sMap [x] [y]) {
					case MapSpecialType.ALTAR:

                        // Attack games turn altars into dark altars and set their dark flag.
                        if (LevelLogic.instance.IsAttackGame()) {
                            ChangeTile (GetTile (x, y), TileType.DARK_ALTAR, true, "Tile_" + TileType.DARK_ALTAR.ToString() + "_" + altarCount++);
                        }
                        else {
                            ChangeTile(GetTile(x, y), TileType.ALTAR, false, "Tile_" + TileType.ALTAR.ToString() + "_" + altarCount++);
                        }
						break;
					case MapSpecialType.PURIFY:
						// The type becomes PURIFY_AVAILABLE while the name uses PURIFY.
						ChangeTile (GetTile (x, y), TileType.PURIFY_AVAILABLE, false, "Tile_" + TileType.PURIFY.ToString ());
						break;
                    case MapSpecialType.DARK_SAGE:
                            ChangeTile(GetTile(x, y), TileType.DARK_SAGE, false, "Tile_" + TileType.DARK_SAGE.ToString());
                        break;
					case MapSpecialType.DARK_PROTECTOR:
						ChangeTile (GetTile (x, y), TileType.DARK_PROTECTOR, false, "Tile_" + TileType.DARK_PROTECTOR.ToString ());
						break;
					case MapSpecialType.DB_FIRST:
						// DB tiles keep type EMPTY; only their name marks them.
						ChangeTile (GetTile (x, y), TileType.EMPTY, false, "Tile_" + MapSpecialType.DB_FIRST.ToString () + "_" + dbCount1++);
						break;
					case MapSpecialType.DB_SECOND:
						ChangeTile (GetTile (x, y), TileType.EMPTY, false, "Tile_" + MapSpecialType.DB_SECOND.ToString () + "_" + dbCount2++);
					break;
					case MapSpecialType.SAGE:
						// Typed so that resources keep their distance from it while they are placed.
						ChangeTile (GetTile (x, y), TileType.SAGE, false, string.Empty);
						tmpSageList.Add (GetTile (x, y));
						break;
					}
				}
			}

			// Classic and defend maps take the first sage in scan order and need at least one SAGE
			// pixel.
			if (LevelLogic.instance.IsClassicGame ()) {
				// EXCLUSIVE SAGE CASE
				sageTile = tmpSageList[0];
                pivotTile = centerTile;

                GenerateSurroundResources(sageTile);
			} else if (LevelLogic.instance.IsDefendGame ()) {
				sageTile = tmpSageList[0];
				pivotTile = centerTile;

				GenerateSurroundResources(sageTile);
			} else if (LevelLogic.instance.IsAttackGame ()) {
				// Attack maps need at least four sages; each of the first four is picked with
				// chance 0.25, and any beyond the fourth is never picked.
				float r = Random.value;
				if (r < 0.25f) {
					sageTile = tmpSageList [0];
				} else if (r < 0.5f) {
					sageTile = tmpSageList [1];
				} else if (r < 0.75f) {
					sageTile = tmpSageList [2];
				}
				else {
					sageTile = tmpSageList [3];
				}
				
				pivotTile = centerTile;
				// ChangeTile with EMPTY leaves the chosen sage typed SAGE and only names it, so
				// resources still keep their distance from it; the other sages become seeders
				// named by their index.
				for (int i = 0; i < tmpSageList.Count; i++) {
					if (tmpSageList [i] == sageTile) {
						ChangeTile (sageTile, TileType.EMPTY, false, "Tile_" + TileType.SEEDER_AVAILABLE.ToString () + "_" + i);
                        GenerateSurroundResources(tmpSageList[i]);
                    } else {
						ChangeTile (tmpSageList [i], TileType.SEEDER_AVAILABLE, false, "Tile_" + TileType.SEEDER_AVAILABLE.ToString () + "_" + i);
					}
				}
				// These add seeders where the sage's column and row cross the centre row and
				// column: a sage at (4, 16) with the centre at (10, 10) gives (4, 10) and (10,
				// 16).
				ChangeTile (GetTile(sageTile.posX, centerTile.posY), TileType.SEEDER_AVAILABLE, false, string.Empty);
				ChangeTile (GetTile(centerTile.posX, sageTile.posY), TileType.SEEDER_AVAILABLE, false, string.Empty);
			}
			SetTileQuadrantsAndRings ();
		}

       

        /// <summary>
        /// Nutrients go two tiles left and right of t, water two tiles below and above. All four
        /// cells must lie in the grid, since GetTile's result goes straight to ChangeTile.
        /// </summary>
        void GenerateSurroundResources(TileInfo t)
        {
            ChangeTile(GetTile(t.posX + 2, t.posY), TileType.NUTRIENT_AVAILABLE, false, string.Empty);
            ChangeTile(GetTile(t.posX - 2, t.posY), TileType.NUTRIENT_AVAILABLE, false, string.Empty);
            ChangeTile(GetTile(t.posX, t.posY + 2), TileType.WATER_AVAILABLE, false, string.Empty);
            ChangeTile(GetTile(t.posX, t.posY - 2), TileType.WATER_AVAILABLE, false, string.Empty);
        }

		/// <summary>
		/// Water and nutrients for every ring come before any seeder, because a seeder is only
		/// accepted near water or nutrients. A placement that finds no tile sets failed and ends
		/// the coroutine so GenerateMap can rebuild.
		/// </summary>
		private IEnumerator GenerateResourceTiles (bool useQuadrants) {
			
			BaseRandomer seedsRandomer = new BaseRandomer (4);
			BaseRandomer waterRandomer = new BaseRandomer (4);
			BaseRandomer nutrientsRandomer = new BaseRandomer (4);

			TileInfo tile = null;
			// 4 marks no quadrant drawn yet. After a failed try the quadrant is kept, so the retry
			// searches it again from a new random start; a new one is drawn only after a success.
			int qw = 4;
			int qn = 4;

			for (int i = 0; i < rings.Count; i++) {

				// Float quotas are rounded to whole tiles.
				int waterCount = Mathf.RoundToInt (rings [i].resources.water);
				int nutrientsCount = Mathf.RoundToInt (rings [i].resources.nutrients);

				// Counts failures in a row across both resource kinds, and any success resets it;
				// each pass of the loop gives water one try, then nutrients one.
				int fails = 0;

				while (waterCount + nutrientsCount > 0) {

					if (waterCount > 0) {

						if (qw == 4) {
							qw = waterRandomer.GetOrderedDivision ();
						}
						tile = FindAdequateTile (TileType.WATER_AVAILABLE, qw, i, useQuadrants);
						if (tile != null) {
							ChangeTile (tile, TileType.WATER_AVAILABLE, false, string.Empty);
							fails = 0;
							qw = 4;
							waterCount--;
						} else {
							fails++;
						}
						// Hands control back to Unity so the placements spread over frames.
						yield return new WaitForSeconds (0.00001f);
					}


					// After a water failure the nutrient still gets its try, and if that fails
					// too, fails reaches 2. When only water is left, two water failures in a row
					// end the run.
					if (nutrientsCount > 0 && fails < 2) {

						if (qn == 4) {
							qn = nutrientsRandomer.GetOrderedDivision ();
						}
                        tile = FindAdequateTile (TileType.NUTRIENT_AVAILABLE, qn, i, useQuadrants);
						if (tile != null) {
							ChangeTile (tile, TileType.NUTRIENT_AVAILABLE, false, string.Empty);
							fails = 0;
							qn = 4;
							nutrientsCount--;
						} else {
							fails++;
						}
						yield return new WaitForSeconds (0.00001f);
					}

					if (fails == 2) {
						failed = true;
						yield break;
					}
				}
			}

			for (int i = 0; i < rings.Count; i++) {

				int seedsCount = Mathf.RoundToInt (rings [i].resources.seeds);
				while (seedsCount > 0) {
					int q;
					if (LevelLogic.instance.IsEasyDifficulty ()) {
						// In easy games the quadrant comes from the remaining count: with a quota
						// of 2, the first seeder goes to quadrant 0 and the second, with the count
						// now 1, to quadrant 2.
						q = seedsCount == 2 ? 0 : 2;
					} else {
						q = seedsRandomer.GetOrderedDivision ();
					}
                    tile = FindAdequateTile (TileType.SEEDER_AVAILABLE, q, i, useQuadrants);
					if (tile != null) {
						ChangeTile (tile, TileType.SEEDER_AVAILABLE, false, string.Empty);
					} else {
						// Seeders get no retry: a single miss restarts the whole map.
						failed = true;
						yield break;
					}
					seedsCount--;
					yield return new WaitForSeconds (0.00001f);
				}
			}
		}
		#endregion

		#region GET ADEQUATE TILE

		/// <summary>
		/// Searches outward in square rings from a random tile of bucket [r][q] and returns the
		/// first adequate tile. Each ring checks its top and bottom rows, plus the side columns
		/// without the corners the rows already cover. The radius grows to the larger grid side
		/// minus one, which reaches every tile from any start, so null means no tile in the grid
		/// qualifies. Bucket [r][q] must not be empty.
		/// </summary>
		private TileInfo FindAdequateTile (TileType type, int q, int r, bool useQuadrants) {

			TileInfo initTile = GetRandomTileInQuadrantAndRing (q, r);
			int posX = initTile.posX;
			int posY = initTile.posY;

			int dist = 0;

			do {
				for (int x = -dist; x <= dist; x++) {
					TileInfo probTile = GetTile (posX + x, posY + dist);
					if (IsAdequateTile (probTile, type, q, r, useQuadrants)) {
						return probTile;
					}
					probTile = GetTile (posX + x, posY - dist);
					if (IsAdequateTile (probTile, type, q, r, useQuadrants)) {
						return probTile;
					}
					if (x != dist && x != -dist) {
						probTile = GetTile (posX + dist, posY + x);
						if (IsAdequateTile (probTile, type, q, r, useQuadrants)) {
							return probTile;
						}
						probTile = GetTile (posX - dist, posY + x);
						if (IsAdequateTile (probTile, type, q, r, useQuadrants)) {
							return probTile;
						}
					}
				}
				dist++;
			} while (dist < LevelLogic.instance.config.tilesX || dist < LevelLogic.instance.config.tilesY);

			return null;
		}

		/// <summary>
		/// Border tiles never receive resources.
		/// </summary>
		private bool IsMarginTile (TileInfo t) {
			return (t.posX == 0 || t.posY == 0 || t.posX == LevelLogic.instance.config.tilesX - 1 || t.posY == LevelLogic.instance.config.tilesY - 1);
		}
			

		/// <summary>
		/// A candidate must be off the border, EMPTY, not dark and, in quadrant games, in the
		/// requested ring and quadrant. Tiles within Manhattan distance 5 are then summarised by
		/// type; distTypesQ keeps only those in the candidate's own quadrant.
		/// </summary>
		private bool IsAdequateTile (TileInfo tile, TileType type, int q, int r, bool useQuadrants) {
			if (tile != null && !IsMarginTile (tile)) {
				if (!useQuadrants || (tile.quadrant == q && tile.ring == r)) {


					if (tile.type == TileType.EMPTY && !tile.darkTile) {

						Dictionary<int, Dictionary<TileType, int>> distTypesQ = new Dictionary<int, Dictionary<TileType, int>> ();
						Dictionary<int, Dictionary<TileType, int>> distTypesAll = new Dictionary<int, Dictionary<TileType, int>> ();
						int maxRange = 5;
						for (int x = -maxRange; x <= maxRange; x++) {
							for (int y = -maxRange; y <= maxRange; y++) {
								int dist = Mathf.Abs (x) + Mathf.Abs (y);
								if (dist <= maxRange) {
									if (x == 0 && y == 0) {
										//skip
									} else {
										TileInfo t = GetTile (tile.posX + x, tile.posY + y);
										if (t != null) {
											// Writing the type under every key from dist to 5
											// makes each key cumulative. Example: water at offset
											// (1, 2) is at distance 3, so it lands under 3, 4 and
											// 5; NearTile with distance 2 misses it and with 3
											// finds it. The stored 1 is never read, only key
											// presence.
											for (int i = dist; i <= maxRange; i++) {
												if (t.quadrant == tile.quadrant) {
													if (!distTypesQ.ContainsKey (i)) {
														distTypesQ.Add (i, new Dictionary<TileType, int> ());
													}
													if (!distTypesQ [i].ContainsKey (t.type)) {
														distTypesQ [i].Add (t.type, 1);
													}
												}
												if (!distTypesAll.ContainsKey (i)) {
													distTypesAll.Add (i, new Dictionary<TileType, int> ());
												}
												if (!distTypesAll [i].ContainsKey (t.type)) {
													distTypesAll [i].Add (t.type, 1);
												}
											}
										}
									}
								}
							}
						}

						switch (type) {
						// Any water or nutrient within 2 rejects, and one within 3 is required, so
						// a seeder sits exactly 3 steps from its nearest water or nutrient.
						case TileType.SEEDER_AVAILABLE:
							if (NearTile (tile, TileType.SAGE, 5, distTypesAll) ||
								NearTile (tile, TileType.SEEDER_AVAILABLE, 5, distTypesAll) ||
								NearTile (tile, TileType.WATER_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.NUTRIENT_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.ALTAR, 3, distTypesAll) ||
								NearTile (tile, TileType.VOID, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_A, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_B, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_C, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_D, 3, distTypesAll) ||
								NearTile (tile, TileType.PURIFY_AVAILABLE, 5, distTypesAll)) {
								return false;
							}
							return (NearTile (tile, TileType.WATER_AVAILABLE, 3, useQuadrants ? distTypesQ : distTypesAll) || NearTile (tile, TileType.NUTRIENT_AVAILABLE, 3, useQuadrants ? distTypesQ : distTypesAll));
						// Each water needs a nutrient at exactly distance 3, since one within 2
						// rejects; nutrients need water the same way, so the surround resources
						// can give the first placements their partner.
						case TileType.WATER_AVAILABLE:
							if (NearTile (tile, TileType.SAGE, 2, distTypesAll) ||
								NearTile (tile, TileType.SEEDER_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.WATER_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.NUTRIENT_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.ALTAR, 3, distTypesAll) ||
								NearTile (tile, TileType.VOID, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_A, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_B, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_C, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_D, 3, distTypesAll) ||
								NearTile (tile, TileType.PURIFY_AVAILABLE, 3, distTypesAll)) {
								return false;
							}
							return NearTile (tile, TileType.NUTRIENT_AVAILABLE, 3, useQuadrants ? distTypesQ : distTypesAll);
						case TileType.NUTRIENT_AVAILABLE:
							if (NearTile (tile, TileType.SAGE, 2, distTypesAll) ||
								NearTile (tile, TileType.SEEDER_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.WATER_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.NUTRIENT_AVAILABLE, 2, distTypesAll) ||
								NearTile (tile, TileType.ALTAR, 3, distTypesAll) ||
								NearTile (tile, TileType.VOID, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_A, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_B, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_C, 3, distTypesAll) ||
								NearTile (tile, TileType.PATH_D, 3, distTypesAll) ||
								NearTile (tile, TileType.PURIFY_AVAILABLE, 3, distTypesAll)) {
								return false;
							}
							return NearTile (tile, TileType.WATER_AVAILABLE, 3, useQuadrants ? distTypesQ : distTypesAll);
						}
					}
				}
			}
			// Other requested types and any failed precondition give false.
			return false;
		}

		/// <summary>
		/// True when some tile of that type lies within the given Manhattan distance, read from the
		/// cumulative keys built in IsAdequateTile.
		/// </summary>
		private bool NearTile (TileInfo tile, TileType type, int distance, Dictionary<int, Dictionary<TileType, int>> nearList) {
			return (nearList != null && nearList.ContainsKey (distance) && nearList [distance].ContainsKey (type));
		}
			
		#endregion

		#region GET RANDOM

		/// <summary>
		/// The int overload of Random.Range excludes its upper bound, so n covers every index of
		/// the bucket exactly.
		/// </summary>
		private TileInfo GetRandomTileInQuadrantAndRing (int q, int r) {
			int n = Random.Range (0, ringQuadrantTiles[r][q].Count);
			return ringQuadrantTiles [r][q] [n];
		}
			
		#endregion
	}
}
