/*
 * Drives one play session of a tile-based level: picks the game mode from saved progress, builds
 * fresh state or restores a save, and then runs the timed arrival of dark barracks. Start calls
 * SetNextGameMode and then Init, which resets the colour, tile, UI, unit, particle, resource and
 * AI subsystems in a fixed order. TileReady either opens the main menu or goes straight to the
 * zoom intro, which ends in StartGame. From then on Update advances game time, autosaves, spawns
 * dark barracks against cumulative deadlines and reads the keyboard. RestartGame clears the save
 * and runs Init again without loading, so the next TileReady skips the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Game
{
    /// <summary>
    /// Per-type counters of built structures, stored in and restored from the level save by Init.
    /// Altars start at 4 while every other counter starts at 0.
    /// </summary>
    [System.Serializable]
    public class ConstructedStructures
    {
        public int roots;
        public int protectors;
        public int purifiers;
        public int nutrients;
        public int water;
        public int barracks;
        public int darkBarracks;
        public int darkProtectors;
        public int seeders;
        public int altars = 4;
    }

    [System.Serializable]
    public class EndStats
    {
        /// <summary>
        /// Serialized with the level data; Init either restores it or replaces it with a new
        /// instance.
        /// </summary>
        public int structuresLosts;
    }

    /// <summary>
    /// Scene singleton that owns the level state fields below. Other scene singletons read these
    /// fields through LevelLogic.instance.
    /// </summary>
    public class LevelLogic : BaseSceneLogic
    {
        /// <summary>
        /// Hides the base class instance with a LevelLogic-typed one; it is assigned in Awake, so
        /// it is only usable from Awake onward.
        /// </summary>
        public new static LevelLogic instance = null;

        public ConfigLevel config;
        public bool steamEnabled;
        /// <summary>
        /// Gates every debug and cheat key in ManageKeyboardInput; the pause and camera keys work
        /// without it.
        /// </summary>
        public bool developerMode;
        public GameObject steamManagerPrefab;

        [HideInInspector]
        public bool firstGame = true;

        [HideInInspector]
        public ConstructedStructures constructed;
        [HideInInspector]
        public EndStats endStats;
        [HideInInspector]
        public UnlockedStructures unlockedStructures;
        /// <summary>
        /// Number of dark barracks spawned so far. UpdateDarkBarracks uses it as the index into
        /// arriveList, and SpawnDarkBarracks passes its value before the increment as the marker
        /// index.
        /// </summary>
        [HideInInspector]
        public int darkBarracksSpawned;
        /// <summary>
        /// Set by StartGame and cleared by Init and RestartGame; while false, Update neither
        /// advances time nor spawns, and most keyboard handling is skipped.
        /// </summary>
        [HideInInspector]
        public bool gameStarted;
        [HideInInspector]
        public bool loaded;
        [HideInInspector]
        public float gameTime;
        /// <summary>
        /// Seconds of play counted toward dark barracks arrivals; it is cumulative and is never
        /// reset after a spawn.
        /// </summary>
        [HideInInspector]
        public float spawnTime;
        /// <summary>
        /// While above zero it holds spawnTime still; Update counts it down and clamps it at 0.
        /// </summary>
        [HideInInspector]
        public float pauseTime;
        [HideInInspector]
        public int maxSeeders;

        [Range(1,10)]
        public float timeScale = 1f;

        [HideInInspector]
        public AI ai;

        [HideInInspector]
        public GameMode gameMode;
        [HideInInspector]
        public List<int> arriveList;
        [HideInInspector]
        public List<int> arriveOrder;

        [HideInInspector]
        public bool pc;
        [HideInInspector]
        public bool skipFirstMenu;
        [HideInInspector]
        public bool unlockWarriorMode;
        [HideInInspector]
        public bool unlockSageMode;
        [HideInInspector]
        public bool unlockDefenseMode;
        [HideInInspector]
        public bool unlockAttackMode;
        [HideInInspector]
        public bool hideUI;

        /// <summary>
        /// Seconds since the last successful autosave; Init resets it to 0.
        /// </summary>
        private float saveTime;

        protected override void Awake()
        {
            // The base Awake runs first, then the static instance is set so other components can
            // use it from their own Start.
            base.Awake();
            instance = this;

            // AI
            ai = GetComponent<AI>();

            // PC
            pc = Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || 
                Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor;

            // The Steam manager prefab is created only on PC with Steam enabled; Start checks the
            // same two flags before calling SocialManager.instance.InitSteam.
            if (pc && steamEnabled)
            {
                // Steam manager
                Instantiate(steamManagerPrefab);
            }
        }

        private void Start()
        {
            if (pc && steamEnabled)
                SocialManager.instance.InitSteam();
            
            // The mode must be chosen before Init, because a new game's unlocked structures depend
            // on IsClassicGame. A loaded game then overwrites gameMode from the save.
            SetNextGameMode();
            Init(true);
        }

        /// <summary>
        /// Resets the level either from the saved game, when load is true and a save exists, or to
        /// a fresh state. Subsystems are initialised in the same order in both branches, and the AI
        /// goes last.
        /// </summary>
        public void Init(bool load)
        {
            gameStarted = false;

            // Restart values
            saveTime = 0;

            // Check if load game
            if (load && SaveData.IsLevelSaved())
            {
                loaded = true;

                // A save always supplies level and tile data together; the tile data goes only to
                // TileLogic.
                LevelData levelData = SaveData.GetLevelData();
                List<TileData> tilesData = SaveData.GetTilesData();

                constructed = levelData.constructed;
                unlockedStructures = levelData.unlocked;
                endStats = levelData.endStats;
                // gameMode has to be restored before SetArriveList, which picks the interval list
                // by mode.
                gameMode = levelData.gameMode;
                maxSeeders = levelData.maxSeeders;
                darkBarracksSpawned = levelData.darkBarracksSpawned;
                gameTime = levelData.gameTime;
                spawnTime = levelData.spawnTime;
                pauseTime = levelData.pauseTime;

                SetArriveList();
                // The saved order replaces any new roll, so a resumed game keeps the same arrival
                // sequence.
                arriveOrder = levelData.arriveOrder;

                ColorLogic.instance.Init(levelData);
                TileLogic.instance.Init(tilesData, levelData);
                UILogic.instance.Init();
                UnitLogic.instance.Init();
                ParticleLogic.instance.Init();
                ResourceLogic.instance.Init(levelData);

                // The saved tutorialStep is a single integer; it is cast into whichever of the
                // three tutorial enums matches the restored mode.
                if (IsClassicGame())
                    UILogic.instance.canvas.tutorialPanel.stepClassic = (TutorialStepClassic) levelData.tutorialStep;
                else if (IsDefendGame())
                    UILogic.instance.canvas.tutorialPanel.stepDefend = (TutorialStepDefend) levelData.tutorialStep;
                else
                    UILogic.instance.canvas.tutorialPanel.stepAttack = (TutorialStepAttack) levelData.tutorialStep;
            }
            else
            {
                loaded = false;

                constructed = new ConstructedStructures();
                // Unlocks follow the mode set earlier by SetNextGameMode or left from the previous
                // game.
                SetUnlockedStructures();
                endStats = new EndStats();
                darkBarracksSpawned = 0;
                gameTime = 0f;
                spawnTime = 0f;
                pauseTime = 0f;
                maxSeeders = 0;

                // Passing null tells each subsystem to build a fresh state instead of restoring
                // one.
                ColorLogic.instance.Init(null);
                TileLogic.instance.Init(null, null);
                UILogic.instance.Init();
                UnitLogic.instance.Init();
                ParticleLogic.instance.Init();
                ResourceLogic.instance.Init(null);

                // All three tutorial tracks restart at the intro dialog, whatever the mode.
                UILogic.instance.canvas.tutorialPanel.stepClassic = TutorialStepClassic.INTRO_DIALOG;
                UILogic.instance.canvas.tutorialPanel.stepDefend = TutorialStepDefend.INTRO_DIALOG;
                UILogic.instance.canvas.tutorialPanel.stepAttack = TutorialStepAttack.INTRO_DIALOG;
            }
            
            // Runs after every other subsystem has been initialised, in both branches.
            ai.Init();
        }

        /// <summary>
        /// Runs Init after a delay. Stopping the coroutine first means repeated calls within the
        /// delay end in a single Init, carrying the last load flag.
        /// </summary>
        public void WaitInit(bool load)
        {
            StopCoroutine("WaitToInit");
            StartCoroutine("WaitToInit", load);
        }

        IEnumerator WaitToInit(bool load)
        {
            // Yields whatever BaseQuick.WaitTime returns for half a second before the level is
            // rebuilt.
            yield return BaseQuick.WaitTime(0.5f);
            Init(load);
        }

        /// <summary>
        /// Same stop-then-start pattern as WaitInit, so only one delayed RestartGame is pending at
        /// a time.
        /// </summary>
        public void WaitRestart()
        {
            StopCoroutine("WaitToRestart");
            StartCoroutine("WaitToRestart");
        }

        IEnumerator WaitToRestart()
        {
            yield return BaseQuick.WaitTime(0.5f);
            RestartGame();
        }

        /// <summary>
        /// Delays the quit by one second; repeated calls restart the wait.
        /// </summary>
        public void WaitQuit()
        {
            StopCoroutine("WaitToQuitApplication");
            StartCoroutine("WaitToQuitApplication");
        }

        IEnumerator WaitToQuitApplication()
        {
            yield return BaseQuick.WaitTime(1f);
            Application.Quit();
        }

        /// <summary>
        /// Classic modes start with only roots unlocked; defend and attack modes unlock all six
        /// structure types at once.
        /// </summary>
        private void SetUnlockedStructures()
        {
            unlockedStructures = new UnlockedStructures();

            if (IsClassicGame())
            {
                unlockedStructures.barracks = false;
                unlockedStructures.nutrientsExtractor = false;
                unlockedStructures.protector = false;
                unlockedStructures.roots = true;
                unlockedStructures.seeders = false;
                unlockedStructures.waterExtractor = false;
            }
            else
            {
                unlockedStructures.barracks = true;
                unlockedStructures.nutrientsExtractor = true;
                unlockedStructures.protector = true;
                unlockedStructures.roots = true;
                unlockedStructures.seeders = true;
                unlockedStructures.waterExtractor = true;
            }
        }

        /// <summary>
        /// Modes with no case here leave arriveList as it was.
        /// </summary>
        private void SetArriveList()
        {
            switch (gameMode)
            {
                case GameMode.EASY:
                    arriveList = config.arrivesEasy;
                    break;

                case GameMode.NORMAL:
                    arriveList = config.arrivesNormal;
                    break;

                case GameMode.HARD:
                    arriveList = config.arrivesHard;
                    break;

                case GameMode.ATTACK_NORMAL:
                    arriveList = config.arrivesAttackNormal;
                    break;

                case GameMode.ATTACK_HARD:
                    arriveList = config.arrivesAttackHard;
                    break;

                case GameMode.DEFEND_NORMAL:
                    arriveList = config.arrivesDefendNormal;
                    break;
                    
                case GameMode.DEFEND_HARD:
                    arriveList = config.arrivesDefendHard;
                    break;
            }
        }

        /// <summary>
        /// Returns four indices made of the pairs {0,3} and {1,2}. Which pair comes first, and the
        /// order inside each pair, are each a coin flip. That gives eight equally likely results,
        /// for example {2,1,0,3} or {3,0,1,2}.
        /// </summary>
        private List<int> GetPairedArray()
        {
            List<int> pairedArray = new List<int>();
            
            if (Random.value < 0.5f)
            {
                if (Random.value < 0.5f)
                {
                    pairedArray.Add(0);
                    pairedArray.Add(3);
                }
                else
                {
                    pairedArray.Add(3);
                    pairedArray.Add(0);
                }

                if (Random.value < 0.5f)
                {
                    pairedArray.Add(1);
                    pairedArray.Add(2);
                }
                else
                {
                    pairedArray.Add(2);
                    pairedArray.Add(1);
                }
            }
            else
            {
                if (Random.value < 0.5f)
                {
                    pairedArray.Add(1);
                    pairedArray.Add(2);
                }
                else
                {
                    pairedArray.Add(2);
                    pairedArray.Add(1);
                }

                if (Random.value < 0.5f)
                {
                    pairedArray.Add(0);
                    pairedArray.Add(3);
                }
                else
                {
                    pairedArray.Add(3);
                    pairedArray.Add(0);
                }
            }

            return pairedArray;
        }

        private void SetArriveOrder()
        {
            arriveOrder = new List<int>();

            // Easy classic gets two entries, 0 and 1 in random order. Normal and hard classic get
            // eight: one paired array, followed by a second, independently rolled one.
            if (IsClassicGame())
            {
                if (IsEasyDifficulty())
                {
                    if (Random.value < 0.5f)
                    {
                        arriveOrder.Add(0);
                        arriveOrder.Add(1);
                    }
                    else
                    {
                        arriveOrder.Add(1);
                        arriveOrder.Add(0);
                    }
                }
                else
                {
                    // This replaces the list created above, and the second paired array is then
                    // appended to it.
                    arriveOrder = GetPairedArray();

                    foreach (int i in GetPairedArray())
                        arriveOrder.Add(i);
                }
            }
            else if (IsDefendGame())
            {
                // Defend mode always puts the {1,2} pair before the {0,3} pair; only the order
                // inside each pair is random.
                if (Random.value < 0.5f)
                {
                    arriveOrder.Add(1);
                    arriveOrder.Add(2);
                }
                else
                {
                    arriveOrder.Add(2);
                    arriveOrder.Add(1);
                }

                if (Random.value < 0.5f)
                {
                    arriveOrder.Add(0);
                    arriveOrder.Add(3);
                }
                else
                {
                    arriveOrder.Add(3);
                    arriveOrder.Add(0);
                }
            }
            else if (IsAttackGame())
            {
                // In attack mode the sage tile's name suffix (0 to 3) decides the opening pair.
                // That tile's index comes first, followed by its partner (0 with 3, 1 with 2), and
                // the other pair follows in random order. A tile named with suffix 2, for example,
                // gives 2,1 and then 0,3 or 3,0.
                if (TileLogic.instance.sageTile.name == "Tile_" + TileType.SEEDER_AVAILABLE + "_0")
                {
                    arriveOrder.Add(0);
                    arriveOrder.Add(3);

                    if (Random.value < 0.5f)
                    {
                        arriveOrder.Add(1);
                        arriveOrder.Add(2);
                    }
                    else
                    {
                        arriveOrder.Add(2);
                        arriveOrder.Add(1);
                    }
                }
                else if (TileLogic.instance.sageTile.name == "Tile_" + TileType.SEEDER_AVAILABLE + "_1")
                {
                    arriveOrder.Add(1);
                    arriveOrder.Add(2);

                    if (Random.value < 0.5f)
                    {
                        arriveOrder.Add(0);
                        arriveOrder.Add(3);
                    }
                    else
                    {
                        arriveOrder.Add(3);
                        arriveOrder.Add(0);
                    }
                }
                else if (TileLogic.instance.sageTile.name == "Tile_" + TileType.SEEDER_AVAILABLE + "_2")
                {
                    arriveOrder.Add(2);
                    arriveOrder.Add(1);

                    if (Random.value < 0.5f)
                    {
                        arriveOrder.Add(0);
                        arriveOrder.Add(3);
                    }
                    else
                    {
                        arriveOrder.Add(3);
                        arriveOrder.Add(0);
                    }
                }
                else
                {
                    arriveOrder.Add(3);
                    arriveOrder.Add(0);

                    if (Random.value < 0.5f)
                    {
                        arriveOrder.Add(1);
                        arriveOrder.Add(2);
                    }
                    else
                    {
                        arriveOrder.Add(2);
                        arriveOrder.Add(1);
                    }
                }

                // Attack mode also reveals the path and builds a road from the sage tile to the
                // centre tile.
                TileLogic.instance.ShowPath(TileLogic.instance.sageTile);
                TileLogic.instance.MakeRoad(TileLogic.instance.sageTile, TileLogic.instance.centerTile);
                TileLogic.instance.ShowTilesOnRoad();
            }
        }

        /// <summary>
        /// Picks the first mode not yet completed, in this order: easy, normal, defend normal,
        /// attack normal, hard, defend hard, attack hard. Once all are completed it falls back to
        /// NORMAL.
        /// </summary>
        public void SetNextGameMode()
        {
            SettingsData settingsData = SaveData.GetSettingsData();

            if (!settingsData.easyCompleted)
                gameMode = GameMode.EASY;
            else if (!settingsData.normalCompleted)
                gameMode = GameMode.NORMAL;
            else if (!settingsData.normalDefendCompleted)
                gameMode = GameMode.DEFEND_NORMAL;
            else if (!settingsData.normalAttackCompleted)
                gameMode = GameMode.ATTACK_NORMAL;
            else if (!settingsData.hardCompleted)
                gameMode = GameMode.HARD;
            else if (!settingsData.hardDefendCompleted)
                gameMode = GameMode.DEFEND_HARD;
            else if (!settingsData.hardAttackCompleted)
                gameMode = GameMode.ATTACK_HARD;
            else
                gameMode = GameMode.NORMAL;
        }

        /// <summary>
        /// Shows the main menu on the first game, placing any saved units first; after a restart it
        /// goes directly to the zoom intro.
        /// </summary>
        public void TileReady()
        {
            ParticleLogic.instance.InitStars();

            if (firstGame)
            {
                if (loaded)
                    UnitLogic.instance.PlaceLoadedUnits(SaveData.GetUnitsData());

                UILogic.instance.canvas.mainMenuPanel.Show(true);
            }
            else
                FirstZoomIn();

        }

        /// <summary>
        /// Started by name, so it can be stopped with StopCoroutine("WaitZoom").
        /// </summary>
        public void FirstZoomIn()
        {
            StartCoroutine("WaitZoom");
        }

        private IEnumerator WaitZoom()
        {
            // A duration of 0 snaps the camera to full zoom-out before the animated zoom toward
            // the sage tile.
            UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax, 0);
            UILogic.instance.CenterCamera(false);

            yield return new WaitForSeconds(0.5f);

            if (IsEasyDifficulty())
            {
                // Easy zooms all the way in with a slower pan. Other modes stop at half of zoomMax
                // and pan faster, so the total wait before the next step is 1.5 s for easy and 1 s
                // otherwise.
                UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMin, 1.5f);
                UILogic.instance.cameraLogic.MoveCamera(TileLogic.instance.sageTile.GetPos(), 2f);

                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2f, 1f);
                UILogic.instance.cameraLogic.MoveCamera(TileLogic.instance.sageTile.GetPos(), 1.5f);

                yield return new WaitForSeconds(1f);
            }

            // With hideUI on, the sage tile is not transformed and the extra one-second wait is
            // skipped.
            if (!hideUI)
            {
                TileLogic.instance.sageTile.TransformTileTo(TileType.SAGE, false);
                UILogic.instance.PlaySound("build");

                yield return new WaitForSeconds(1f);
            }

            StartGame();
        }

        public void StartGame()
        {
            // A loaded game already has its arriveList and arriveOrder from Init, so only a new
            // game places the dark barracks tiles and rolls an order.
            if (!loaded)
            {
                TileLogic.instance.ShowDarkBarracksTiles();
                SetArriveList();
                SetArriveOrder();
            }

            gameStarted = true;
            // Saving right away stores the freshly rolled arrival order with the game.
            SaveData.SaveGame();

            UILogic.instance.canvas.tutorialPanel.Show(true);
        }

        /// <summary>
        /// Counts the abandoned game as lost, clears the save and rebuilds a fresh level in the
        /// current gameMode, because SetNextGameMode is not called here.
        /// </summary>
        public void RestartGame()
        {
            gameStarted = false;

            UILogic.instance.CenterCamera(false);
            UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax, UILogic.instance.config.interactiveSpeedZoom);

            // The save is cleared before Init(false), so an autosave cannot bring back the
            // abandoned game.
            SaveData.ClearSavedGame();

            // With this false, the next TileReady skips the main menu and runs FirstZoomIn.
            firstGame = false;

            // Analytics
            SettingsData savedata = SaveData.GetSettingsData();
            savedata.gamesLost++;
            SaveData.SaveSettingsData(savedata);

            AnalyticsManager.RestartGame(gameMode);

            Init(false);

            // Analytics
            SettingsData savedata2 = SaveData.GetSettingsData();
            savedata2.gamesStarted++;
            SaveData.SaveSettingsData(savedata2);

            AnalyticsManager.StartGame(gameMode, savedata2.gamesStarted == 1);
        }

        /// <summary>
        /// Time, autosave, pause countdown and spawning advance only while started and unpaused.
        /// Keyboard input is read every frame, so the pause keys can still unpause.
        /// </summary>
        private void Update()
        {
            if (!StateManager.instance.paused && gameStarted)
            {
                Time.timeScale = timeScale;
                gameTime += gameStarted ? Time.deltaTime : 0f;

                // Save every 30 seconds
                saveTime += gameStarted ? Time.deltaTime : 0f;

                // saveTime resets only when SaveGame reports success, so a failed save is retried
                // on the next frame instead of waiting another 30 s.
                if (saveTime > 30f)
                {
                    if (SaveData.SaveGame())
                        saveTime = 0f;
                }

                if (pauseTime > 0f)
                {
                    pauseTime -= gameStarted ? Time.deltaTime : 0f;

                    if (pauseTime < 0f)
                        pauseTime = 0f;
                }

                // Runs after the pause countdown, so a pauseTime that reached 0 this frame already
                // lets spawnTime advance.
                UpdateDarkBarracks();
            }

            ManageKeyboardInput();
        }

        /// <summary>
        /// Debug keys need developerMode. Pause, zoom and pan keys need a started game, and the
        /// cheat, zoom and pan keys also need the camera to accept dragging.
        /// </summary>
        private void ManageKeyboardInput()
        {
            if (developerMode)
            {
                // Change language:
                if (Input.GetKeyDown(KeyCode.L))
                {
                    // Cycles EN, ES, CH, JA, RU and back to EN; any other current language is left
                    // unchanged but is still saved.
                    if (TextLogic.instance.currentLanguage == TextLanguage.EN)
                        TextLogic.instance.ChangeLanguage(TextLanguage.ES);
                    else if (TextLogic.instance.currentLanguage == TextLanguage.ES)
                        TextLogic.instance.ChangeLanguage(TextLanguage.CH);
                    else if (TextLogic.instance.currentLanguage == TextLanguage.CH)
                        TextLogic.instance.ChangeLanguage(TextLanguage.JA);
                    else if (TextLogic.instance.currentLanguage == TextLanguage.JA)
                        TextLogic.instance.ChangeLanguage(TextLanguage.RU);
                    else if (TextLogic.instance.currentLanguage == TextLanguage.RU)
                        TextLogic.instance.ChangeLanguage(TextLanguage.EN);

                    SettingsData savedata = SaveData.GetSettingsData();
                    savedata.language = TextLogic.instance.currentLanguage;

                    SaveData.SaveSettingsData(savedata);
                    UILogic.instance.canvas.mainMenuPanel.LoadData();
                }

                // CHEAT UNLOCK MODES:

                if (Input.GetKeyDown(KeyCode.F5))
                {
                    SettingsData savedata = SaveData.GetSettingsData();
                    savedata.easyCompleted = true;
                    savedata.normalCompleted = true;
                    savedata.hardCompleted = true;
                    SaveData.SaveSettingsData(savedata);
                    UILogic.instance.canvas.mainMenuPanel.LoadData();
                }

                if (Input.GetKeyDown(KeyCode.F6))
                {
                    SettingsData savedata = SaveData.GetSettingsData();
                    savedata.normalDefendCompleted = true;
                    savedata.hardDefendCompleted = true;
                    SaveData.SaveSettingsData(savedata);
                    UILogic.instance.canvas.mainMenuPanel.LoadData();
                }

                if (Input.GetKeyDown(KeyCode.F7))
                {
                    SettingsData savedata = SaveData.GetSettingsData();
                    savedata.normalAttackCompleted = true;
                    savedata.hardAttackCompleted = true;
                    SaveData.SaveSettingsData(savedata);
                    UILogic.instance.canvas.mainMenuPanel.LoadData();
                }

                if (Input.GetKeyDown(KeyCode.F9))
                {
                    // Wipes all PlayerPrefs as well as the saved game.
                    PlayerPrefs.DeleteAll();
                    SaveData.ClearSavedGame();
                }

                if (Input.GetKeyDown(KeyCode.End))
                    ai.enabled = !ai.enabled;

                if (Input.GetKeyDown(KeyCode.Backspace))
                    hideUI = !hideUI;

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    TileLogic.instance.sageTile.TransformTileTo(TileType.SAGE, false);
                    UILogic.instance.PlaySound("build");
                }

                if (gameStarted && UILogic.instance.cameraLogic.canDrag)
                {
                    if (Input.GetKeyDown(KeyCode.F1))
                        UILogic.instance.canvas.victoryPanel.Show(true);

                    if (Input.GetKeyDown(KeyCode.F2))
                        UILogic.instance.canvas.defeatPanel.Show(true);

                    if (Input.GetKeyDown(KeyCode.KeypadPlus))
                    {
                        // Adds or subtracts 10 of each resource directly on ResourceLogic, with no
                        // bounds check here.
                        ResourceLogic.instance.availableResources.seeds += 10f;
                        ResourceLogic.instance.availableResources.water += 10f;
                        ResourceLogic.instance.availableResources.nutrients += 10f;
                    }

                    if (Input.GetKeyDown(KeyCode.KeypadMinus))
                    {
                        ResourceLogic.instance.availableResources.seeds -= 10f;
                        ResourceLogic.instance.availableResources.water -= 10f;
                        ResourceLogic.instance.availableResources.nutrients -= 10f;
                    }

                    // Control de TimeScale
                    if (Input.GetKeyDown(KeyCode.Keypad0))
                        timeScale = 0f;
                    if (Input.GetKeyDown(KeyCode.Keypad1))
                        timeScale = 1f;
                    if (Input.GetKeyDown(KeyCode.Keypad2))
                        timeScale = 2f;
                    if (Input.GetKeyDown(KeyCode.Keypad3))
                        timeScale = 3f;
                    if (Input.GetKeyDown(KeyCode.Keypad4))
                        timeScale = 4f;
                    if (Input.GetKeyDown(KeyCode.Keypad5))
                        timeScale = 5f;
                    if (Input.GetKeyDown(KeyCode.Keypad6))
                        timeScale = 6f;
                    if (Input.GetKeyDown(KeyCode.Keypad7))
                        timeScale = 7f;
                    if (Input.GetKeyDown(KeyCode.Keypad8))
                        timeScale = 8f;
                    if (Input.GetKeyDown(KeyCode.Keypad9))
                        timeScale = 9f;
                    if (Input.GetKey(KeyCode.KeypadDivide))
                    {
                        // Held keys change the scale by a tenth of deltaTime per frame, so the
                        // change rate follows the current scale. The result is clamped between 1
                        // and 30.
                        timeScale -= Time.deltaTime / 10f;

                        if (timeScale <= 1f)
                            timeScale = 1f;
                    }
                    if (Input.GetKey(KeyCode.KeypadMultiply))
                    {
                        timeScale += Time.deltaTime / 10f;

                        if (timeScale > 30f)
                            timeScale = 30f;
                    }

                    if (Input.GetKeyDown(KeyCode.Home))
                        UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax, 60f);

                    // V hits every friendly unit for 100 damage and B every enemy unit; non-unit
                    // elements are skipped.
                    if (Input.GetKeyDown(KeyCode.V))
                    {
                        foreach (GameElement element in UnitLogic.instance.activeFriendlies)
                        {
                            if (element.isUnit)
                                element.TakeDamage(100f);
                        }
                    }

                    if (Input.GetKeyDown(KeyCode.B))
                    {
                        foreach (GameElement element in UnitLogic.instance.activeEnemies)
                        {
                            if (element.isUnit)
                                element.TakeDamage(100f);
                        }
                    }

                    if (Input.GetKeyDown(KeyCode.N))
                    {
                        // N and M move every barracks or dark barracks timer forward by half its
                        // configured cycle.
                        Barracks[] barracks = FindObjectsOfType<Barracks>();

                        foreach (Barracks barrack in barracks)
                            barrack.time += config.barracks_cycle / 2f;
                    }

                    if (Input.GetKeyDown(KeyCode.M))
                    {
                        DarkBarracks[] darkBarracks = FindObjectsOfType<DarkBarracks>();

                        foreach (DarkBarracks darkBarrack in darkBarracks)
                            darkBarrack.time += config.darkBarracks_cycle / 2f;
                    }
                }
            }

            if (gameStarted)
            {
                // Escape can only close the pause panel and never open it. P and Pause can do
                // both. Pause does not change StateManager (InputManager does, in its own Update),
                // so the second check still reads the paused state from before the key press and
                // one key press does not toggle twice.
                if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Pause) || Input.GetKeyDown(KeyCode.Escape))
                {
                    if (UILogic.instance.canvas.pausePanel.gameObject.activeSelf && StateManager.instance.paused)
                    {
                        InputManager.instance.uiClicked = true;
                        UILogic.instance.PlaySound("click");
                        Pause(false, false);
                    }
                }

                if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Pause))
                {
                    if (!UILogic.instance.canvas.pausePanel.gameObject.activeSelf && !StateManager.instance.paused)
                    {
                        InputManager.instance.uiClicked = true;
                        UILogic.instance.PlaySound("click");
                        Pause(true, true);
                    }
                }

                if (UILogic.instance.cameraLogic.canDrag)
                {
                    // Zoom in
                    if (Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.PageUp))
                    {
                        // Zoom speed is 10 units per second of scaled time; when both a zoom-in
                        // and a zoom-out key are held, zoom-in wins.
                        UILogic.instance.cameraLogic.ZoomIn(10f * (gameStarted ? Time.deltaTime : 0f));
                    }
                    // Zoom out
                    else if (Input.GetKey(KeyCode.Z) || Input.GetKey(KeyCode.PageDown))
                    {
                        UILogic.instance.cameraLogic.ZoomOut(10f * (gameStarted ? Time.deltaTime : 0f));
                    }

                    Vector2 moveCamera = new Vector2();

                    // Move camera to the left
                    if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
                    {
                        // When opposite keys are held, left wins over right and down wins over up.
                        moveCamera.x = -1f;
                    }
                    // Move camera to the right
                    else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
                    {
                        moveCamera.x = 1f;
                    }

                    // Move camera down
                    if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
                    {
                        moveCamera.y = -1f;
                    }
                    // Move camera up
                    else if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
                    {
                        moveCamera.y = 1f;
                    }

                    // The target offset grows with orthographicSize, so panning feels the same at
                    // any zoom. For example, with size 5 and deltaTime 0.02, the step is 5 × 0.02
                    // × 2 = 0.2 units.
                    if (moveCamera != Vector2.zero)
                        UILogic.instance.cameraLogic.MoveCamera((Vector2) Camera.main.transform.position + moveCamera * Camera.main.orthographicSize * (gameStarted ? Time.deltaTime : 0f) * 2f,
                            UILogic.instance.config.dragSpeed);
                }
            }
        }

        private void UpdateDarkBarracks()
        {
            // Only the six player structure types count; purifiers, altars and dark structures are
            // left out.
            int total = constructed.water + constructed.nutrients + constructed.roots + constructed.seeders + constructed.protectors + constructed.barracks;

            // Arrivals begin once easy has at least 8 structures, or any other mode has at least
            // 1. Below that, the countdown panel stays hidden.
            if ((IsEasyDifficulty() && total >= 8) || (!IsEasyDifficulty() && total >= 1))
            {
                if (darkBarracksSpawned < arriveList.Count)
                {
                    // spawnTime stands still while pauseTime is positive.
                    spawnTime += (gameStarted && pauseTime <= 0f ? Time.deltaTime : 0f);

                    int arriveTime = 0;
                    int previousTime = 0;

                    // Arrival deadlines are cumulative: the next arrival is due at the sum of
                    // arriveList[0..darkBarracksSpawned], and the previous one at the sum before
                    // it. For example, with arriveList {60, 45, 30} and one barracks already
                    // spawned, arriveTime is 105 and previousTime is 60.
                    for (int i=0; i<=darkBarracksSpawned; i++)
                    {
                        if (i < arriveList.Count)
                        {
                            arriveTime += arriveList[i];

                            if (i < darkBarracksSpawned)
                                previousTime += arriveList[i];
                        }
                    }

                    // Only one barracks can spawn per frame. The increment in SpawnDarkBarracks
                    // moves the next frame's comparison to the next cumulative deadline.
                    if (spawnTime > arriveTime)
                    {
                        SpawnDarkBarracks();
                        UILogic.instance.PlaySound("spawnBarracks");
                    }
                    else
                    {
                        UILogic.instance.canvas.spawnPanel.hidden = false;
                        UILogic.instance.canvas.spawnPanel.Show(true);
                        // Progress runs from 0 to 1 across the current interval. For example, with
                        // previousTime 60, arriveTime 105 and spawnTime 80, it shows 20 / 45 ≈
                        // 0.44.
                        UILogic.instance.canvas.spawnPanel.UpdateSpawnTime((spawnTime - previousTime) / (arriveTime - previousTime));
                    }
                }
                else
                {
                    // Once every entry in arriveList has spawned, the countdown panel stays
                    // hidden.
                    UILogic.instance.canvas.spawnPanel.hidden = true;
                    UILogic.instance.canvas.spawnPanel.Show(false);
                }
            }
            else
            {
                UILogic.instance.canvas.spawnPanel.hidden = true;
                UILogic.instance.canvas.spawnPanel.Show(false);
            }
        }

        private void SpawnDarkBarracks()
        {
            // Create darkBarracks tile
            DarkBarracks darkBarracks = TileLogic.instance.GenerateDarkBarracksTile();
            // Each new dark barracks is registered with the AI before its marker is created.
            ai.darkBarracksTiles.Add(darkBarracks);

            // Spawn the 'enemy' on the map
            EnemyMarker marker = Instantiate(UILogic.instance.canvas.notificationPanel.enemyMarkerPrefab).GetComponent<EnemyMarker>();
            UILogic.instance.canvas.notificationPanel.AddEnemyMarker(marker);

            // The marker gets the spawn index from before the increment, so the first dark
            // barracks is index 0.
            marker.SetTarget(darkBarracksSpawned, darkBarracks.parentTile, 1);
            darkBarracks.enemyMarker = marker;
            
            darkBarracksSpawned++;

            // && binds tighter than ||. Classic modes warn on every spawn once the tutorial has
            // reached MEDITATE; other modes warn only on the first spawn.
            if (IsClassicGame() && UILogic.instance.canvas.tutorialPanel.stepClassic >= TutorialStepClassic.MEDITATE || !IsClassicGame() && darkBarracksSpawned == 1)
                UILogic.instance.canvas.warningPanel.ShowWarning();

            // Classic modes show a trail for every dark barracks; other modes show it only for the
            // first.
            if (IsClassicGame() || darkBarracksSpawned == 1)
            {
                darkBarracks.ShowTrail();
            }

            // Analytics
            AnalyticsManager.SpawnDarkBarracks();
        }

        /// <summary>
        /// Pausing hides the HUD and the build menu, and saves only when the pause panel is shown.
        /// Resuming restores the tutorial panel and shows the other HUD panels unless hideUI is
        /// set.
        /// </summary>
        public void Pause(bool pause, bool showPausePanel)
        {
            if (pause)
            {
                if (showPausePanel)
                    SaveData.SaveGame();
                
                UILogic.instance.canvas.buildMenu.Hide();
                UILogic.instance.canvas.tutorialPanel.Show(false);
                UILogic.instance.canvas.notificationPanel.Show(false);
                UILogic.instance.canvas.resourcePanel.Show(false);
                UILogic.instance.canvas.spawnPanel.Show(false);
                UILogic.instance.canvas.warningPanel.Show(false);
                UILogic.instance.canvas.pausePanel.Show(showPausePanel);

                UILogic.instance.canvas.pauseButton.TransitionOut();
            }
            else
            {
                UILogic.instance.canvas.tutorialPanel.Show(true);
                UILogic.instance.canvas.notificationPanel.Show(!hideUI);
                UILogic.instance.canvas.resourcePanel.Show(!hideUI);
                UILogic.instance.canvas.spawnPanel.Show(!hideUI);
                UILogic.instance.canvas.warningPanel.Show(!hideUI);
                UILogic.instance.canvas.pausePanel.Show(false);

                // The pause button appears off PC, or on PC when the mobile interface setting is
                // on; otherwise it stays hidden.
                if (!pc || (pc && SaveData.GetSettingsData().mobileInterface))
                    UILogic.instance.canvas.pauseButton.TransitionIn();
                else
                    UILogic.instance.canvas.pauseButton.TransitionOut();
            }
        }

        /// <summary>
        /// Friendly combat structures minus dark ones. For example, 3 protectors, 2 barracks and 1
        /// purifier against 2 dark protectors and 1 dark barracks gives 6 − 3 = 3.
        /// </summary>
        public float GetWinFactor()
        {
            float friendly = constructed.protectors + constructed.barracks + constructed.purifiers;
            float enemy = constructed.darkProtectors + constructed.darkBarracks;

            return friendly - enemy;
        }

        /// <summary>
        /// EASY counts as a classic game here, alongside NORMAL and HARD.
        /// </summary>
        public bool IsClassicGame()
        {
            return gameMode == GameMode.EASY || gameMode == GameMode.NORMAL || gameMode == GameMode.HARD;
        }

        public bool IsDefendGame()
        {
            return gameMode == GameMode.DEFEND_NORMAL || gameMode == GameMode.DEFEND_HARD;
        }

        public bool IsAttackGame()
        {
            return gameMode == GameMode.ATTACK_NORMAL || gameMode == GameMode.ATTACK_HARD;
        }

        /// <summary>
        /// Only classic EASY has this difficulty; defend and attack modes have only normal and
        /// hard.
        /// </summary>
        public bool IsEasyDifficulty()
        {
            return gameMode == GameMode.EASY;
        }

        public bool IsNormalDifficulty()
        {
            return gameMode == GameMode.NORMAL || gameMode == GameMode.DEFEND_NORMAL || gameMode == GameMode.ATTACK_NORMAL;
        }

        public bool IsHardDifficulty()
        {
            return gameMode == GameMode.HARD || gameMode == GameMode.DEFEND_HARD || gameMode == GameMode.ATTACK_HARD;
        }
    }
}
