/*
 * Builds and runs the tile grid of a level. Init clears old children and starts FillTileMap, which
 * either builds an empty grid and applies saved TileData, or waits for a MapGenerator run, builds
 * the grid and applies the generated tiles. Roads are tiles with inRoad set: MakeRoad carves them
 * with the A* search in FindPath, and each caller first resets every tile's aSearch state and
 * chooses its walls. FindPathInRoad caches routes in each tile's pathTo dictionary, which
 * ResetPaths replaces after the grid is built and after ShowPath or ShowDarkBarracksTiles change
 * tile types. ShowTilesOnRoad refreshes connection, colors and terrain, then reveals or hides
 * tiles ring by ring around centerTile.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Base;
using Data;
using States;

namespace Game
{
    public class TileLogic : BaseMonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it holds whichever TileLogic woke last and is null before any has.
        /// </summary>
        public static TileLogic instance = null;

        [HideInInspector]
        public Tile centerTile;

        [HideInInspector]
        public Tile sageTile;

        [HideInInspector]
        public Tile tutorialRoot;

        [HideInInspector]
        public Tile tutorialRoot2;

        [HideInInspector]
        public Tile tutorialWater;

        [HideInInspector]
        public Tile tutorialNutrients;

        /// <summary>
        /// Instantiated once per grid cell. GetComponent&lt;Tile&gt; is used without a check, so
        /// the prefab must carry a Tile.
        /// </summary>
        public GameObject prefabTile;

        /// <summary>
        /// At the end of GenerateTiles this is centred under centerTile and scaled to the grid's
        /// width and height.
        /// </summary>
        public BackPlane backPlane;

        [HideInInspector]
        public Tile[][] tiles;

        [HideInInspector]
        public List<Tile> highlightedPath;

        /// <summary>
        /// Saved tiles for the load path. A non-null value makes FillTileMap load instead of
        /// generate, and PlaceLoadedTiles clears it afterwards.
        /// </summary>
        private List<TileData> tilesData;

        /// <summary>
        /// Supplies the enemy markers that PlaceLoadedTiles recreates. It is cleared with
        /// tilesData.
        /// </summary>
        private LevelData levelData;

        [HideInInspector]
        public DelayBuild delayBuild = new DelayBuild();

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Rebuilds the level from scratch. Passing null tilesData selects map generation instead
        /// of loading.
        /// </summary>
        public void Init(List<TileData> tilesData, LevelData levelData)
        {
            delayBuild.Init();
            this.tilesData = tilesData;
            this.levelData = levelData;

            // Halts any FillTileMap, GenerateTiles or terrain coroutine from an earlier Init,
            // which would otherwise keep writing into the grid being discarded.
            StopAllCoroutines();

            // Nulling the grid first makes GetTile and the grid loops return nothing until
            // GenerateTiles allocates a new one.
            tiles = null;

            // Clear
            gameObject.RemoveChilds();

            // Started by name so that StopAllCoroutines, and StopCoroutine with the same string,
            // can halt it.
            StartCoroutine("FillTileMap");
        }

        private void Update()
        {
            delayBuild.Update();
        }

        /// <summary>
        /// Bounds are checked against the configured tilesX and tilesY, not the array lengths.
        /// Off-grid coordinates return null, which the ring scans and neighbour searches rely on at
        /// the edges. For example, GetTile(-1, 0) is null.
        /// </summary>
        public Tile GetTile(int x, int y)
        {
            if (tiles != null && x >= 0 && x < LevelLogic.instance.config.tilesX && y >= 0 && y < LevelLogic.instance.config.tilesY)
            {
                return tiles[x][y];
            }

            return null;
        }

        /// <summary>
        /// Linear scan over every tile comparing GameObject names, returning the first match or
        /// null. Special tiles are found through names built as "Tile_" plus an enum name, "_" and
        /// an index. Each call costs tilesX * tilesY comparisons.
        /// </summary>
        public Tile GetTileByName(string n)
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            if (tiles[x][y].gameObject.name == n)
                            {
                                return tiles[x][y];
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Chooses between the load path and the generate path. Either way the grid is built by
        /// GenerateTiles before any tile data is applied.
        /// </summary>
        IEnumerator FillTileMap()
        {
            if (tilesData != null)
            {
                // The grid must exist before PlaceLoadedTiles runs, because that method reads
                // tiles through GetTile.
                yield return StartCoroutine("GenerateTiles");

                PlaceLoadedTiles(tilesData);
            }
            else
            {
                yield return StartCoroutine("WaitForTileGeneration");
            }
        }

        /// <summary>
        /// Creates tilesX columns of tilesY hidden EMPTY tiles on a skewed lattice. Each tile is
        /// shifted per row by the start offsets and per column by the step offsets. For example,
        /// with tileXStartOffset 0.5, tileXStepOffset 1 and tileSizeX 1, tile (2,3) gets px = 0.5 +
        /// 1.5 + 2 = 4. It then marks the centre road and sets up the back plane.
        /// </summary>
        IEnumerator GenerateTiles()
        {
            int tilesX = LevelLogic.instance.config.tilesX;
            int tilesY = LevelLogic.instance.config.tilesY;

            tiles = new Tile[tilesX][];

            float tileMapOffsetX = UILogic.instance.config.tileSizeX / 2f;
            float tileMapOffsetY = (tilesY) * UILogic.instance.config.tileSizeY / 2f;

            for (int x = 0; x < tilesX; x++)
            {
                tiles[x] = new Tile[tilesY];

                for (int y = 0; y < tilesY; y++)
                {
                    Tile t = Instantiate(prefabTile).GetComponent<Tile>();
                    t.type = TileType.EMPTY;
                    tiles[x][y] = t;

                    float px = tileMapOffsetX + (UILogic.instance.config.tileXStartOffset * y + x * UILogic.instance.config.tileXStepOffset);
                    float py = tileMapOffsetY + (UILogic.instance.config.tileYStartOffset * x + y * UILogic.instance.config.tileYStepOffset);
                    // Depth is the screen height scaled by 10 and floored, so a tile at py 3.27
                    // gets z 32.
                    int pz = Mathf.FloorToInt(py * 10);
                    t.posX = x;
                    t.posY = y;

                    t.standingTile = t;
                    t.name = "Tile";
                    t.transform.position = new Vector3(px, py, pz);
                    t.gameObject.transform.parent = gameObject.transform;

                    // Sorting order is also derived from py, so tiles overlap consistently by
                    // their vertical position.
                    t.SetOrderInLayer(Utility.GetSortingOrder(py));

                    t.Show(false);
                }
                // Yields once per column, which spreads instantiation over frames.
                yield return new WaitForSeconds(0.00001f);
            }
            // Gives every tile an empty pathTo dictionary, which FindPathInRoad needs before its
            // ContainsKey calls.
            ResetPaths();
            // Integer division happens before CeilToInt. For tilesX 11 or 10, tx is 5 either way.
            int tx = Mathf.CeilToInt(LevelLogic.instance.config.tilesX / 2);
            int ty = Mathf.CeilToInt(LevelLogic.instance.config.tilesY / 2);

            centerTile = GetTile(tx, ty);
            // Marks the centre and a random 3x3 or 5x5 block around it as road.
            AddToRoad(centerTile, true);

            AddTutorialMarkers(tx, ty);

            backPlane.SetPos(centerTile.transform.position.x, centerTile.transform.position.y, backPlane.transform.position.z, false);
            backPlane.SetScaleXY(tilesX * UILogic.instance.config.tileSizeX, tilesY * UILogic.instance.config.tileSizeY, false);
        }

        /// <summary>
        /// Runs MapGenerator, which must sit on the same GameObject, and polls its generating flag
        /// every 0.1 s. It then builds the grid and applies the generator's output. sageTile is
        /// mapped onto the new grid by position, because the generator's own tile objects are not
        /// part of tiles.
        /// </summary>
        IEnumerator WaitForTileGeneration()
        {
            MapGenerator mapGenerator = GetComponent<MapGenerator>();
            mapGenerator.Generate();
            while (mapGenerator.generating)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return StartCoroutine("GenerateTiles");

            sageTile = GetTile(mapGenerator.sageTile.posX, mapGenerator.sageTile.posY);

            // centerTile was already expanded in GenerateTiles, so only a distinct sage tile gets
            // its own road block here.
            if (sageTile != centerTile)
            {
                AddToRoad(sageTile, true);
            }

            // Runs after the sage road exists, because most generated structures carve their roads
            // toward sageTile.
            PlaceGeneratedTiles(mapGenerator.generatedTiles);

            // Cleared only after generatedTiles has been fully consumed.
            mapGenerator.Clear();
        }

        /// <summary>
        /// Works in two passes. The first applies names, dark flags and the blocking types VOID and
        /// PATH_A to PATH_D. FindPathForRoad treats those types as walls, so they must all be in
        /// place before the second pass carves any road. The second pass transforms every other
        /// non-empty tile, plus EMPTY tiles named "Land", and carves a road from each one.
        /// </summary>
        private void PlaceGeneratedTiles(List<TileInfo> generatedTiles)
        {
            foreach (TileInfo ti in generatedTiles)
            {
                Tile t = GetTile(ti.posX, ti.posY);

                // An empty name keeps the "Tile" name given in GenerateTiles.
                if (ti.name != string.Empty)
                {
                    t.name = ti.name;
                }

                if (ti.darkTile)
                {
                    // Dark tiles count as road from the start.
                    t.darkTile = true;
                    t.inRoad = true;
                }

                if (ti.type == TileType.VOID ||
                    ti.type == TileType.PATH_A ||
                    ti.type == TileType.PATH_B ||
                    ti.type == TileType.PATH_C ||
                    ti.type == TileType.PATH_D
                    )
                {
                    t.type = ti.type;
                }
            }

            foreach (TileInfo ti in generatedTiles)
            {
                Tile t = GetTile(ti.posX, ti.posY);

                // A tile named "Land" with EMPTY type still passes here, so it gets a road toward
                // sageTile.
                if (ti.type != TileType.EMPTY || ti.name == "Land")
                {
                    if (ti.type != TileType.VOID &&
                        ti.type != TileType.PATH_A &&
                        ti.type != TileType.PATH_B &&
                        ti.type != TileType.PATH_C &&
                        ti.type != TileType.PATH_D
                        )
                    {
                        // Dark structures connect to centerTile, while every other structure
                        // connects to sageTile.
                        if (ti.type == TileType.DARK_PROTECTOR ||
                            ti.type == TileType.DARK_SAGE ||
                            ti.type == TileType.DARK_ALTAR)
                        {
                            TransformAndMakeRoad(t, ti.type, true, centerTile);
                        }
                        else
                        {
                            TransformAndMakeRoad(t, ti.type, true, sageTile);
                        }

                        // Dust uses a sorting order two above the tile, so Unity draws it in front
                        // of the tile.
                        switch (ti.type)
                        {
                            case TileType.SEEDER_AVAILABLE:
                                ParticleLogic.instance.GetDust(t.transform, UILogic.instance.config.seederColor, t.order + 2);
                                break;

                            case TileType.WATER_AVAILABLE:
                                ParticleLogic.instance.GetDust(t.transform, ColorLogic.instance.configColor.waterExtractorColor, t.order + 2);
                                break;

                            case TileType.NUTRIENT_AVAILABLE:
                                ParticleLogic.instance.GetDust(t.transform, ColorLogic.instance.configColor.nutrientsExtractorColor, t.order + 2);
                                break;

                            case TileType.DARK_PROTECTOR:
                                LevelLogic.instance.constructed.darkProtectors++;
                                break;
                        }
                    }
                }
            }

            // Only after every structure has its road are the attack-mode seeders linked to each
            // other.
            ConnectAttackSeeders();

            StartCoroutine("ShowTilesOnRoadCoroutine");
        }

        /// <summary>
        /// First recreates the enemy markers from levelData, then restores each saved tile: name,
        /// road flag, type, health, dark flag, and per-type timers. Health is restored as a
        /// fraction of maxHealth. For example, maxHealth 200 with healthPercent 0.25 gives 50.
        /// </summary>
        private void PlaceLoadedTiles(List<TileData> loadedTiles)
        {
            if (loadedTiles != null)
            {
                // The markers must exist before the tile loop, because DARK_BARRACKS tiles look
                // them up by id.
                foreach (EnemyMarkerData emd in levelData.enemyMarkerData)
                {
                    EnemyMarker em = Instantiate(UILogic.instance.canvas.notificationPanel.enemyMarkerPrefab).GetComponent<EnemyMarker>();
                    UILogic.instance.canvas.notificationPanel.AddEnemyMarker(em);
                    em.SetTarget(emd.id, GetTile(emd.tilePosX, emd.tilePosY), emd.count);
                }

                foreach (TileData td in loadedTiles)
                {
                    Tile t = GetTile(td.posX, td.posY);
                    t.name = td.name;
                    t.inRoad = td.inRoad;
                    // inRoad is restored before the type transform, and health is set after it, so
                    // it uses the maxHealth of the new type.
                    t.TransformTileTo(td.type, true);
                    t.health = t.maxHealth * td.healthPercent;
                    t.firstConstructed = td.firstConstructed;
                    t.darkTile = td.darkTile;
                    t.UpdateHealthBar();

                    switch (td.type)
                    {
                        case TileType.SAGE:
                            sageTile = t;
                            ParticleLogic.instance.GetDust(t.transform, UILogic.instance.config.seederColor, t.order + 2);
                            break;

                        case TileType.SEEDER:
                        case TileType.SEEDER_AVAILABLE:
                            ParticleLogic.instance.GetDust(t.transform, UILogic.instance.config.seederColor, t.order + 2);
                            break;

                        case TileType.WATER_EXTRACTOR:
                        case TileType.WATER_AVAILABLE:
                            ParticleLogic.instance.GetDust(t.transform, ColorLogic.instance.configColor.waterExtractorColor, t.order + 2);
                            break;

                        case TileType.NUTRIENT_EXTRACTOR:
                        case TileType.NUTRIENT_AVAILABLE:
                            ParticleLogic.instance.GetDust(t.transform, ColorLogic.instance.configColor.nutrientsExtractorColor, t.order + 2);
                            break;

                        case TileType.PROTECTOR:
                        case TileType.PURIFY:
                            t.protector.time = td.time;
                            break;

                        case TileType.BARRACKS:
                            t.barracks.time = td.time;
                            t.barracks.interval = td.heavyInterval;
                            break;

                        case TileType.DARK_PROTECTOR:
                            t.darkProtector.time = td.time;
                            break;

                        case TileType.DARK_BARRACKS:
                            t.darkBarracks.time = td.time;
                            t.darkBarracks.expands = td.expands;
                            t.darkBarracks.expandTime = td.expandTime;
                            t.darkBarracks.interval = td.heavyInterval;
                            t.darkBarracks.extraTime = td.extraTime;

                            // Scans every marker, so when ids repeat the last match wins. When
                            // none matches, enemyMarker keeps its current value.
                            foreach (EnemyMarker em in UILogic.instance.canvas.notificationPanel.enemyMarkers)
                            {
                                if (em.id == td.marker)
                                {
                                    t.darkBarracks.enemyMarker = em;
                                }
                            }
                            break;
                    }

                    t.UpdateProgressBar();
                }
            }
            // Drops the consumed save data, so the next Init starts from its own arguments only.
            tilesData = null;
            levelData = null;

            StartCoroutine("ShowTilesOnRoadCoroutine");
        }

        /// <summary>
        /// Hides the loading panel. Before the game has started, it also waits, polling every 10
        /// ms, until the panel's GameObject is inactive. It then reveals the road and calls
        /// TileReady 0.5 s later, but only if the game still has not started.
        /// </summary>
        IEnumerator ShowTilesOnRoadCoroutine()
        {
            UILogic.instance.canvas.loadingPanel.Show(false);

            if (!LevelLogic.instance.gameStarted)
            {
                while (UILogic.instance.canvas.loadingPanel.gameObject.activeSelf)
                {
                    yield return new WaitForSeconds(0.01f);
                }
            }

            ShowTilesOnRoad();

            yield return new WaitForSeconds(0.5f);
            if (!LevelLogic.instance.gameStarted)
            {
                LevelLogic.instance.TileReady();
            }
        }

        /// <summary>
        /// Connection, colors and terrain are refreshed before visibility is decided. Tiles are
        /// then visited in square rings of growing radius w around centerTile. Each ring's top and
        /// bottom rows run across its full width, and its side columns skip the corners so no tile
        /// is visited twice. For example, w = 1 visits 8 tiles. The loop runs while w is within
        /// half of either dimension. For tilesX 11 the last ring is w = 5, reaching x 0 to 10.
        /// Off-grid positions come back null and are skipped.
        /// </summary>
        public void ShowTilesOnRoad()
        {
            int w = 1;

            UpdateConnection();
            UpdateColors();
            UpdateTerrains();

            ShowTile(centerTile);

            do
            {
                for (int i = -w; i <= w; ++i)
                {
                    ShowTile(GetTile(centerTile.posX + i, centerTile.posY + w));
                    ShowTile(GetTile(centerTile.posX + i, centerTile.posY - w));

                    if (i != w && i != -w)
                    {
                        ShowTile(GetTile(centerTile.posX + w, centerTile.posY + i));
                        ShowTile(GetTile(centerTile.posX - w, centerTile.posY + i));
                    }
                }
                w++;
            }
            while (w <= LevelLogic.instance.config.tilesX / 2f || w <= LevelLogic.instance.config.tilesY / 2f);
        }

        /// <summary>
        /// A road tile of a non-blocking type is shown. Any other tile is hidden and taken off the
        /// road, so VOID and PATH tiles can never stay on the road. Show is called only when
        /// visibility or the road flag needs to change. A null tile is ignored.
        /// </summary>
        private void ShowTile(Tile tile)
        {
            if (tile != null)
            {
                if (tile.type != TileType.VOID &&
                    tile.type != TileType.PATH_A &&
                    tile.type != TileType.PATH_B &&
                    tile.type != TileType.PATH_C &&
                    tile.type != TileType.PATH_D &&
                    tile.inRoad
                    )
                {
                    if (!tile.gameObject.activeSelf)
                    {
                        tile.Show(true);
                    }
                }
                else
                {
                    if (tile.inRoad || tile.gameObject.activeSelf)
                    {
                        tile.Show(false);
                        tile.inRoad = false;
                    }
                }
            }
        }

        /// <summary>
        /// The root and water markers are one and two tiles below centre, and the second root and
        /// nutrient markers are one and two tiles to its right.
        /// </summary>
        private void AddTutorialMarkers(int tx, int ty)
        {
            tutorialRoot = GetTile(tx, ty - 1);
            tutorialWater = GetTile(tx, ty - 2);

            tutorialRoot2 = GetTile(tx + 1, ty);
            tutorialNutrients = GetTile(tx + 2, ty);
        }

        /// <summary>
        /// Null tiles are skipped, so a missing named tile adds neither a transform nor a road.
        /// </summary>
        private void TransformAndMakeRoad(Tile tile, TileType t, bool immediate, Tile targetTile)
        {
            if (tile != null)
            {
                tile.TransformTileTo(t, immediate);
                MakeRoad(tile, targetTile);
            }
        }

        /// <summary>
        /// Always marks the tile as road. With expand set, a tile not yet expanded also marks the
        /// square of radius GetRoadFill around it, except blocking types. For example, a fill of 2
        /// covers a 5x5 block, up to 24 neighbours. The expanded flag keeps a tile from expanding
        /// twice when several roads cross it. Neighbours are added without expand, so they do not
        /// spread further.
        /// </summary>
        private void AddToRoad(Tile tile, bool expand)
        {
            tile.inRoad = true;

            if (expand)
            {
                if (!tile.expanded)
                {
                    tile.expanded = true;

                    int fill = GetRoadFill();
                    for (int i = -fill; i <= fill; i++)
                    {
                        for (int j = -fill; j <= fill; j++)
                        {
                            Tile currentTile = GetTile(tile.posX + i, tile.posY + j);
                            if (currentTile != null && currentTile != tile &&
                                currentTile.type != TileType.VOID &&
                                currentTile.type != TileType.PATH_A &&
                                currentTile.type != TileType.PATH_B &&
                                currentTile.type != TileType.PATH_C &&
                                currentTile.type != TileType.PATH_D
                                )
                            {
                                AddToRoad(currentTile, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Random.value lies in [0, 1]. Below 0.2 the result is 1, giving a 3x3 block, otherwise 2,
        /// giving a 5x5 block, so about one expansion in five is the smaller one.
        /// </summary>
        private int GetRoadFill()
        {
            float r = Random.value;
            return 1 + (r < 0.2 ? 0 : 1);
        }

        /// <summary>
        /// The path from FindPathForRoad leaves out its start, so from is appended to have its own
        /// block expanded too. When no path exists, nothing is marked.
        /// </summary>
        public void MakeRoad(Tile from, Tile targetTile)
        {
            List<Tile> tiles = FindPathForRoad(from, targetTile);

            if (tiles != null)
            {
                tiles.Add(from);

                for (int t = 0; t < tiles.Count; t++)
                {
                    AddToRoad(tiles[t], true);
                }
            }
        }

        /// <summary>
        /// Gives every tile a new empty pathTo, discarding all routes cached by FindPathInRoad.
        /// </summary>
        private void ResetPaths()
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            tiles[x][y].pathTo = new Dictionary<Tile, Tile>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets every tile's search state and walls off only the VOID and PATH types. Roads may
        /// therefore cross any other tile, whether or not it is already on the road.
        /// </summary>
        private List<Tile> FindPathForRoad(Tile from, Tile to)
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            Tile z = tiles[x][y];
                            z.aSearch.Init();

                            switch (z.type)
                            {
                                case TileType.VOID:
                                case TileType.PATH_A:
                                case TileType.PATH_B:
                                case TileType.PATH_C:
                                case TileType.PATH_D:
                                    z.aSearch.wall = true;
                                    break;
                            }
                        }
                    }
                }
            }
            // Searches in four directions only.
            return FindPath(from, to, false);
        }

        /// <summary>
        /// Returns the tiles after from up to and including to, or null when no road route exists.
        /// A cached route is followed through the pathTo entries, each keyed by destination and
        /// holding the next tile. On a miss it searches with every off-road tile walled, then
        /// caches the result for every pair of tiles in the returned list.
        /// </summary>
        public List<Tile> FindPathInRoad(Tile from, Tile to)
        {
            List<Tile> tiles = null;

            if (from != null && to != null && this.tiles != null)
            {
                // When from equals to, a self entry is stored, so the result is just [to].
                if (from == to && !from.pathTo.ContainsKey(to))
                {
                    from.pathTo.Add(to, to);
                }

                if (from.pathTo.ContainsKey(to))
                {
                    tiles = new List<Tile>();
                    Tile c = from.pathTo[to];

                    // The walk stops on reaching to, or as soon as a tile lacks an entry for to.
                    do
                    {
                        tiles.Add(c);
                        if (c.pathTo.ContainsKey(to))
                        {
                            c = c.pathTo[to];
                        }
                        else
                        {
                            c = null;
                        }
                    }
                    while  (c != null && c != to);
                }
                else
                {
                    for (int x = 0; x < this.tiles.Length; x++)
                    {
                        if (this.tiles[x] != null)
                        {
                            for (int y = 0; y < this.tiles[x].Length; y++)
                            {
                                Tile z = this.tiles[x][y];

                                z.aSearch.Init();
                                z.aSearch.wall = !z.inRoad;
                            }
                        }
                    }

                    tiles = FindPath(from, to, false);

                    if (tiles != null && tiles.Count > 0)
                    {
                        for (int t = 0; t < tiles.Count - 1; t++)
                        {
                            for (int t2 = t + 1; t2 < tiles.Count; t2++)
                            {
                                if (!tiles[t].pathTo.ContainsKey(tiles[t2]))
                                {
                                    // For a found list [A, B, C], this records A to C via B, C to
                                    // A via B, and similar entries for each adjacent pair. Entries
                                    // stay until ResetPaths replaces the dictionaries.
                                    tiles[t].pathTo.Add(tiles[t2], tiles[t + 1]);
                                }

                                if (!tiles[t2].pathTo.ContainsKey(tiles[t]))
                                {
                                    tiles[t2].pathTo.Add(tiles[t], tiles[t2 - 1]);
                                }
                            }
                        }
                    }
                }
            }
            return tiles;
        }

        /// <summary>
        /// Finds the shortest free road route from a tile to the nearest connected Friendly
        /// structure, or to a tile pending in delayBuild. Walls are anything off the road,
        /// non-empty, enemy, or pending. The result is the tiles strictly between both ends: empty
        /// when they are adjacent, null when none can be reached. ALTAR tiles are never targets.
        /// </summary>
        public List<Tile> FindPathToClosestFriendlyStructure(Tile from)
        {
            List<Tile> tiles = null;

            if (this.tiles != null)
            {
                for (int x = 0; x < this.tiles.Length; x++)
                {
                    if (this.tiles[x] != null)
                    {
                        for (int y = 0; y < this.tiles[x].Length; y++)
                        {
                            Tile z = this.tiles[x][y];

                            z.aSearch.Init();
                            z.aSearch.wall = (!z.inRoad || z.type != TileType.EMPTY || z.IsEnemyTile() || delayBuild.ContainsTile(z));
                        }
                    }
                }

                int w = 1;
                // Rings of radius w around from are scanned outward up to the full grid size. The
                // four j cases cover the top row, bottom row, right column and left column of each
                // ring.
                do
                {
                    for (int i = -w; i <= w; ++i)
                    {
                        Tile t = null;

                        for (int j = 0; j < 4; j++)
                        {
                            if (j == 0)
                            {
                                t = GetTile(from.posX + i, from.posY + w);
                            }
                            else if (j == 1)
                            {
                                t = GetTile(from.posX + i, from.posY - w);
                            }
                            else if (j == 2)
                            {
                                t = GetTile(from.posX + w, from.posY + i);
                            }
                            else
                            {
                                t = GetTile(from.posX - w, from.posY + i);
                            }

                            if (t != null)
                            {
                                // The goal tile may be a wall, because FindPath always lets its
                                // endpoints through.
                                if ((t.tag == "Friendly" && t.IsConnected(true)) || delayBuild.ContainsTile(t))
                                {
                                    if (t.type != TileType.ALTAR)
                                    {
                                        int distance = Mathf.RoundToInt(Mathf.Abs(t.posX - from.posX) + Mathf.Abs(t.posY - from.posY));

                                        // The Manhattan distance minus 1 is the fewest tiles any
                                        // path between the two can hold once both ends are
                                        // removed. A candidate that cannot beat the current best
                                        // is skipped without a search. For example, with a best of
                                        // 1 tile, a candidate at distance 3 needs at least 2 and
                                        // is skipped.
                                        if (tiles == null || distance - 1 < tiles.Count)
                                        {
                                            List<Tile> pathTo = FindPath(from, t, false);

                                            if (pathTo != null)
                                            {
                                                pathTo.Remove(from);
                                                pathTo.Remove(t);

                                                if (tiles == null || pathTo.Count < tiles.Count)
                                                {
                                                    tiles = pathTo;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    w++;
                }
                while (w <= LevelLogic.instance.config.tilesX || w <= LevelLogic.instance.config.tilesY);
            }

            return tiles;
        }

        /// <summary>
        /// A* search over the grid, using a linear scan of the open list for the lowest fCost, with
        /// ties going to the lower hCost. Steps cost 10 straight and 14 diagonal. The heuristic is
        /// Manhattan distance times 10, or the octile distance when diagonals are allowed. The
        /// result runs from the first step to to and excludes from; it is empty when from equals
        /// to, and null when either end is null or to is unreachable. Callers must reset aSearch
        /// and set walls beforehand.
        /// </summary>
        private List<Tile> FindPath(Tile from, Tile to, bool allowDiagonals)
        {
            if (from != null && to != null)
            {
                List<Tile> openSet = new List<Tile>();
                HashSet<Tile> closedSet = new HashSet<Tile>();

                openSet.Add(from);

                while (openSet.Count > 0)
                {
                    Tile currentTile = openSet[0];

                    for (int i = 1; i < openSet.Count; i++)
                    {
                        if (openSet[i].aSearch.fCost < currentTile.aSearch.fCost || (openSet[i].aSearch.fCost == currentTile.aSearch.fCost && openSet[i].aSearch.hCost < currentTile.aSearch.hCost))
                        {
                            currentTile = openSet[i];
                        }
                    }

                    closedSet.Add(currentTile);
                    openSet.Remove(currentTile);

                    if (currentTile == to)
                    {
                        var currentPath = new List<Tile>();

                        // Parents are followed back until from is reached, so from itself never
                        // enters the path.
                        while (currentTile != null && currentTile != from)
                        {
                            currentPath.Add(currentTile);
                            currentTile = currentTile.aSearch.parent;
                        }

                        currentPath.Reverse();
                        return currentPath;
                    }

                    var connectedTiles = new List<Tile>();
                    if (allowDiagonals)
                    {
                        connectedTiles.Add(GetTile(currentTile.posX - 1, currentTile.posY - 1));
                        connectedTiles.Add(GetTile(currentTile.posX - 1, currentTile.posY + 1));
                        connectedTiles.Add(GetTile(currentTile.posX + 1, currentTile.posY - 1));
                        connectedTiles.Add(GetTile(currentTile.posX + 1, currentTile.posY + 1));

                        connectedTiles.Add(GetTile(currentTile.posX - 1, currentTile.posY));
                        connectedTiles.Add(GetTile(currentTile.posX + 1, currentTile.posY));
                        connectedTiles.Add(GetTile(currentTile.posX, currentTile.posY - 1));
                        connectedTiles.Add(GetTile(currentTile.posX, currentTile.posY + 1));
                    }
                    else
                    {
                        // In four-direction mode, neighbours are queued toward the target first,
                        // along its dominant axis. Because the open-list scan keeps the earlier
                        // tile on equal cost, this order breaks ties. For example, dx 3 and dy 1
                        // give the order +x, +y, -y, -x. When a difference is 0 its sign falls to
                        // -1.
                        int dx = to.posX - currentTile.posX;
                        int dy = to.posY - currentTile.posY;

                        int adx = Mathf.Abs(dx);
                        int ady = Mathf.Abs(dy);

                        int signx = dx > 0 ? 1 : -1;
                        int signy = dy > 0 ? 1 : -1;

                        if (adx > ady)
                        {
                            connectedTiles.Add(GetTile(currentTile.posX + signx, currentTile.posY));
                            connectedTiles.Add(GetTile(currentTile.posX, currentTile.posY + signy));
                            connectedTiles.Add(GetTile(currentTile.posX, currentTile.posY - signy));
                            connectedTiles.Add(GetTile(currentTile.posX - signx, currentTile.posY));
                        }
                        else
                        {
                            connectedTiles.Add(GetTile(currentTile.posX, currentTile.posY + signy));
                            connectedTiles.Add(GetTile(currentTile.posX + signx, currentTile.posY));
                            connectedTiles.Add(GetTile(currentTile.posX - signx, currentTile.posY));
                            connectedTiles.Add(GetTile(currentTile.posX, currentTile.posY - signy));
                        }
                    }

                    foreach (Tile connectedTile in connectedTiles)
                    {
                        // Walls are skipped unless they are the start or the goal, which is how
                        // paths can end on occupied structure tiles.
                        if (connectedTile == null || (connectedTile.aSearch.wall && connectedTile != from && connectedTile != to) || closedSet.Contains(connectedTile))
                        {
                            continue;
                        }

                        int movementCostToConnectedTile = currentTile.aSearch.gCost + ((currentTile.posX != connectedTile.posX && currentTile.posY != connectedTile.posY) ? 14 : 10);

                        // A tile not yet in the open set is always accepted, whatever gCost its
                        // reset left behind.
                        if (movementCostToConnectedTile < connectedTile.aSearch.gCost || !openSet.Contains(connectedTile))
                        {
                            connectedTile.aSearch.gCost = movementCostToConnectedTile;
                            int dx = Mathf.Abs(to.posX - connectedTile.posX);
                            int dy = Mathf.Abs(to.posY - connectedTile.posY);
                            if (allowDiagonals)
                            {
                                if (dx <= dy)
                                {
                                    connectedTile.aSearch.hCost = dx * 14 + (dy - dx) * 10;
                                }
                                else
                                {
                                    connectedTile.aSearch.hCost = dy * 14 + (dx - dy) * 10;
                                }
                            }
                            else
                            {
                                connectedTile.aSearch.hCost = (dx + dy) * 10;
                            }
                            connectedTile.aSearch.parent = currentTile;

                            if (!openSet.Contains(connectedTile))
                            {
                                openSet.Add(connectedTile);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive greedy check for a road route between from and to made only of steps toward
        /// to, trying the dominant axis first and the other axis second. It returns false when a
        /// tile is null, off the road, or already in visited. Because it never steps away from to,
        /// routes that need a detour are not found. For example, from (0,0) to (2,1) it tries (1,0)
        /// first, then (0,1).
        /// </summary>
        public bool FindDirectPathInRoad(Tile from, Tile to, List<Tile> visited)
        {
            if (from == null || to == null || !from.inRoad || !to.inRoad || visited.Contains(from) || visited.Contains(to))
            {
                visited.Add(from);
                return false;
            }

            visited.Add(from);
            if (from == to)
            {
                return true;
            }

            int dx = to.posX - from.posX;
            int dy = to.posY - from.posY;

            int signx = to.posX > from.posX ? 1 : -1;
            int signy = to.posY > from.posY ? 1 : -1;

            bool result = false;

            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                result = FindDirectPathInRoad(GetTile(from.posX + signx, from.posY), to, visited);
                if (result)
                {
                    return true;
                }

                return FindDirectPathInRoad(GetTile(from.posX, from.posY + signy), to, visited);
            }
            else
            {
                result = FindDirectPathInRoad(GetTile(from.posX, from.posY + signy), to, visited);
                if (result)
                {
                    return true;
                }

                return FindDirectPathInRoad(GetTile(from.posX + signx, from.posY), to, visited);
            }
        }

        /// <summary>
        /// Makes a new list each call, so every branch of FindConnected keeps its own path.
        /// </summary>
        List<Tile> CopyListAndAdd(List<Tile> tiles, Tile tile)
        {
            List<Tile> copy = new List<Tile>();
            for (int t = 0; t < tiles.Count; t++)
            {
                copy.Add(tiles[t]);
            }
            copy.Add(tile);
            return copy;
        }

        /// <summary>
        /// Turns the next named spawn slot into a dark barracks and returns its component. The slot
        /// index comes from arriveOrder at position darkBarracksSpawned. The first four spawns use
        /// DB_FIRST names and later spawns use DB_SECOND names. A road is carved first, toward
        /// centerTile in attack games and sageTile otherwise. ShowTilesOnRoad then reveals the new
        /// road.
        /// </summary>
        public DarkBarracks GenerateDarkBarracksTile()
        {
            DarkBarracks db;
            Tile tile;

            int o = LevelLogic.instance.arriveOrder[LevelLogic.instance.darkBarracksSpawned];
            if (LevelLogic.instance.darkBarracksSpawned < 4)
            {
                tile = GetTileByName("Tile_" + MapSpecialType.DB_FIRST.ToString() + "_" + o);
            }
            else
            {
                tile = GetTileByName("Tile_" + MapSpecialType.DB_SECOND.ToString() + "_" + o);
            }

            // The type is reset to EMPTY before carving the road and before the animated transform
            // below.
            tile.type = TileType.EMPTY;

            if (LevelLogic.instance.IsAttackGame())
            {
                MakeRoad(tile, centerTile);
            }
            else
            {
                MakeRoad(tile, sageTile);
            }

            tile.Show(true);
            tile.TransformTileTo(TileType.DARK_BARRACKS, false);

            db = tile.GetComponent<DarkBarracks>();
            // Barracks expand in every mode except EASY.
            if (LevelLogic.instance.gameMode != GameMode.EASY)
            {
                db.expands = true;
            }

            ShowTilesOnRoad();
            return db;
        }

        /// <summary>
        /// Restarts the coroutine by name so only one terrain pass runs at a time. StopCoroutine
        /// with a string halts only coroutines started with that same string.
        /// </summary>
        public void UpdateTerrainsOverTime()
        {
            StopCoroutine("UpdateTerrainsCoRoutine");
            StartCoroutine("UpdateTerrainsCoRoutine");
        }

        /// <summary>
        /// Updates active tiles only, one column per yield, spreading the work over frames.
        /// </summary>
        IEnumerator UpdateTerrainsCoRoutine()
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            if (tiles[x][y].gameObject.activeSelf)
                            {
                                tiles[x][y].terrainLayer.UpdateTerrain();
                            }
                        }
                    }
                    yield return new WaitForSeconds(0.001f);
                }
            }
        }

        /// <summary>
        /// Updates every tile at once, hidden ones included, within a single frame.
        /// </summary>
        public void UpdateTerrains()
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            tiles[x][y].terrainLayer.UpdateTerrain();
                        }
                    }
                }
            }
        }

        public void UpdateColors()
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            tiles[x][y].UpdateColors();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also toggles the back plane, so the whole board stops or resumes taking input together.
        /// </summary>
        public void InteractiveTiles(bool interactive)
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    if (tiles[x] != null)
                    {
                        for (int y = 0; y < tiles[x].Length; y++)
                        {
                            tiles[x][y].interactive = interactive;
                        }
                    }
                }
            }

            backPlane.interactive = interactive;
        }

        /// <summary>
        /// Clears connectedToSeeder on every tile, then sets it again by flooding outward from
        /// sageTile.
        /// </summary>
        public void UpdateConnection()
        {
            if (tiles != null)
            {
                for (int x = 0; x < tiles.Length; x++)
                {
                    for (int y = 0; y < tiles[x].Length; y++)
                    {
                        tiles[x][y].connectedToSeeder = false;
                    }
                }

                FindConnected(sageTile.posX, sageTile.posY, new List<Tile>());
            }
        }

        /// <summary>
        /// Depth-first flood fill over the four neighbours through Friendly-tagged tiles. ALTAR
        /// tiles are neither marked nor passed through. connectedToSeeder also serves as the
        /// visited mark, so each tile is marked once, and the flood starts only if the sage tile
        /// itself is Friendly.
        /// </summary>
        void FindConnected(int i, int j, List<Tile> tiles)
        {
            Tile t = GetTile(i, j);
            if (t != null)
            {
                if (!tiles.Contains(t) && !t.connectedToSeeder)
                {
                    if (t.tag == "Friendly" && t.type != TileType.ALTAR)
                    {
                        t.connectedToSeeder = true;

                        FindConnected(i - 1, j, CopyListAndAdd(tiles, t));
                        FindConnected(i + 1, j, CopyListAndAdd(tiles, t));
                        FindConnected(i, j - 1, CopyListAndAdd(tiles, t));
                        FindConnected(i, j + 1, CopyListAndAdd(tiles, t));
                    }
                }
            }
        }

        /// <summary>
        /// Attack games only: carves roads that link the four named seeder tiles in the cycle 0, 1,
        /// 3, 2 and back to 0.
        /// </summary>
        void ConnectAttackSeeders()
        {
            if (LevelLogic.instance.IsAttackGame())
            {
                Tile t1, t2, t3, t4;

                t1 = GetTileByName("Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_0");
                t2 = GetTileByName("Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_1");
                t3 = GetTileByName("Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_2");
                t4 = GetTileByName("Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_3");

                MakeRoad(t1, t2);
                MakeRoad(t2, t4);
                MakeRoad(t4, t3);
                MakeRoad(t3, t1);
            }
        }

        /// <summary>
        /// Maps a seeder or DB_FIRST tile with index 0 to 3 to PATH_A to PATH_D, and does nothing
        /// for any other name. Every tile of that path type becomes dark. Tiles whose name contains
        /// the PURIFY type name become PURIFY_AVAILABLE; all others become EMPTY. This removes the
        /// path's walls, so cached road routes are dropped afterwards.
        /// </summary>
        public void ShowPath(Tile tile)
        {
            TileType pathTileType = TileType.EMPTY;

            if (tile.name == "Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_0" ||
                tile.name == "Tile_" + MapSpecialType.DB_FIRST.ToString() + "_0")
            {
                pathTileType = TileType.PATH_A;
            }
            else if (tile.name == "Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_1" ||
                tile.name == "Tile_" + MapSpecialType.DB_FIRST.ToString() + "_1")
            {
                pathTileType = TileType.PATH_B;
            }
            else if (tile.name == "Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_2" ||
                tile.name == "Tile_" + MapSpecialType.DB_FIRST.ToString() + "_2")
            {
                pathTileType = TileType.PATH_C;
            }
            else if (tile.name == "Tile_" + TileType.SEEDER_AVAILABLE.ToString() + "_3" ||
                tile.name == "Tile_" + MapSpecialType.DB_FIRST.ToString() + "_3")
            {
                pathTileType = TileType.PATH_D;
            }

            if (pathTileType != TileType.EMPTY)
            {
                if (tiles != null)
                {
                    for (int x = 0; x < tiles.Length; x++)
                    {
                        if (tiles[x] != null)
                        {
                            for (int y = 0; y < tiles[x].Length; y++)
                            {
                                if (tiles[x][y].type == pathTileType)
                                {
                                    tiles[x][y].darkTile = true;
                                    if (tiles[x][y].name.Contains(TileType.PURIFY.ToString()))
                                    {
                                        tiles[x][y].TransformTileTo(TileType.PURIFY_AVAILABLE, true);
                                    }
                                    else
                                    {
                                        tiles[x][y].TransformTileTo(TileType.EMPTY, true);
                                    }
                                }
                            }
                        }
                    }
                    ResetPaths();
                }
            }
        }

        /// <summary>
        /// For slots 0 to 3 of both barracks name sets, each road tile that is not dark becomes
        /// VOID, leaves the road and is hidden. Cached routes are then dropped because those tiles
        /// are now walls.
        /// </summary>
        public void ShowDarkBarracksTiles()
        {
            for (int t = 0; t < 4; t++)
            {
                Tile tile = GetTileByName("Tile_" + MapSpecialType.DB_SECOND.ToString() + "_" + t);
                if (tile != null)
                {
                    if (tile.inRoad && !tile.darkTile)
                    {
                        tile.TransformTileTo(TileType.VOID, true);
                        tile.inRoad = false;
                        tile.Show(false);
                    }
                }

                tile = GetTileByName("Tile_" + MapSpecialType.DB_FIRST.ToString() + "_" + t);
                if (tile != null)
                {
                    if (tile.inRoad && !tile.darkTile)
                    {
                        tile.TransformTileTo(TileType.VOID, true);
                        tile.inRoad = false;
                        tile.Show(false);
                    }
                }
            }
            ResetPaths();
        }
    }
}
