/*
 * Checks the world and its controls. It covers which mode and interface a boot selects by platform
 * and saved settings, that every mode generates its map layout, and camera zoom and pan by keys,
 * mouse, wheel, pinch and screen edges up to their limits. It also checks that camera input is
 * blocked in menus and tests the developer keys for resources, time scale, language, tiles, units,
 * palettes and wiping saves. Most tests start through BootUnlocked, which writes settings with
 * every mode completed into a fresh data folder, and Running, which then starts a classic normal
 * game. Helpers read the TileLogic grid and the main camera after each harness command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Game;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        /// <summary>Boots with every mode completed, as won games would have recorded it.</summary>
        static void BootUnlocked(bool developer = false)
        {
            // A fresh folder keeps saves from earlier tests out of this boot.
            string data = Play.NewFolder();
            // Set before saving so the settings land where the boot then reads them.
            Application.persistentDataPath = data;
            SaveData.SaveSettingsData(new SettingsData
            {
                easyCompleted = true, normalCompleted = true, hardCompleted = true,
                normalDefendCompleted = true, hardDefendCompleted = true,
                normalAttackCompleted = true, hardAttackCompleted = true,
            });
            Play.Boot(developer, data: data);
        }

        /// <summary>A classic normal game past its intro, where the camera is free.</summary>
        static void Running(bool developer = false)
        {
            BootUnlocked(developer);
            Play.StartGame("Classic", "Normal");
            Play.Do("press IntroContinue");
        }

        static IEnumerable<Tile> Tiles()
        {
            // Flattens the grid into one sequence of every tile.
            return TileLogic.instance.tiles.SelectMany(column => column);
        }

        static Camera Cam => Camera.main;

        static Tile At(int x, int y) => TileLogic.instance.GetTile(x, y);

        /// <summary>Taps the tile with the developer key held.</summary>
        static TileType TapHolding(string key, int x, int y)
        {
            // The key is held only during the tap, so it changes just that tap; the tile's type
            // afterwards is returned.
            Play.Do("down " + key, "tap " + x + " " + y, "up " + key);
            return At(x, y).type;
        }

        /// <summary>
        /// Counts only elements whose isUnit is set, skipping other entries on that side.
        /// </summary>
        static int Units(List<GameElement> side) => side.Count(element => element.isUnit);

        static Vector3 Hold(string key, float seconds)
        {
            // InvariantCulture writes 0.1 with a dot whatever the machine's culture, since a comma
            // would break the wait command; the camera position after release is returned.
            Play.Do("down " + key, "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "up " + key);
            return Cam.transform.position;
        }

        [Fact]
        public void TheStartPicksTheNextModeTheInterfaceAndSteamByPlatform()
        {
            // Without a platform, steam alone creates no SteamManager, and a first boot starts in
            // easy.
            Play.Boot(steam: true);
            Assert.Equal(GameMode.EASY, LevelLogic.instance.gameMode);
            Assert.False(SaveData.GetSettingsData().mobileInterface);
            Assert.False(LevelLogic.instance.pc);
            Assert.Null(UnityEngine.Object.FindObjectOfType<SteamManager>());

            Play.Boot(platform: RuntimePlatform.Android);
            Assert.True(SaveData.GetSettingsData().mobileInterface);

            string data = Play.NewFolder();
            Application.persistentDataPath = data;
            // With easy and normal completed, the next mode offered is defend normal.
            SaveData.SaveSettingsData(new SettingsData { firstPlay = false, easyCompleted = true, normalCompleted = true });
            Play.Boot(steam: true, platform: RuntimePlatform.WindowsPlayer, data: data);
            Assert.Equal(GameMode.DEFEND_NORMAL, LevelLogic.instance.gameMode);
            Assert.True(SaveData.GetSettingsData().mobileInterface);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<SteamManager>());
            Assert.Contains("[NewGame]", Play.Do("look"));
        }

        [Fact]
        public void EveryModeGeneratesItsMapAndStarts()
        {
            Play.Boot(developer: true);
            // F5 to F7 unlock the modes so every one can be chosen.
            Play.Do("key F5", "key F6", "key F7", "press Lang_en");
            var modes = new (string type, string difficulty, GameMode mode)[]
            {
                ("Classic", "Easy", GameMode.EASY), ("Classic", "Normal", GameMode.NORMAL), ("Classic", "Hard", GameMode.HARD),
                ("Defend", "Normal", GameMode.DEFEND_NORMAL), ("Defend", "Hard", GameMode.DEFEND_HARD),
                ("Attack", "Normal", GameMode.ATTACK_NORMAL), ("Attack", "Hard", GameMode.ATTACK_HARD),
            };
            foreach (var (type, difficulty, mode) in modes)
            {
                Assert.Equal("", Play.Do("press NewGame"));
                // Once a game has run, NewGame asks for confirmation, answered with Yes.
                if (LevelLogic.instance.gameStarted)
                    Play.Do("press Yes");
                Assert.Equal("", Play.Do("press " + type, "press " + difficulty, "press Play", "wait 6"));

                LevelLogic level = LevelLogic.instance;
                Tile sage = TileLogic.instance.sageTile;
                Assert.Equal(mode, level.gameMode);
                Assert.True(level.gameStarted);
                Assert.Equal(TileType.SAGE, sage.type);
                // Nutrients two columns right of the sage and water two rows lower in y are
                // expected in every mode.
                Assert.Equal(TileType.NUTRIENT_AVAILABLE, At(sage.posX + 2, sage.posY).type);
                Assert.Equal(TileType.WATER_AVAILABLE, At(sage.posX, sage.posY - 2).type);
                // Easy has two first dark barracks spots, every other mode four.
                Assert.Equal(mode == GameMode.EASY ? 2 : 4, Tiles().Count(t => t.name.StartsWith("Tile_DB_FIRST_")));

                bool attack = type == "Attack";
                TileType altar = attack ? TileType.DARK_ALTAR : TileType.ALTAR;
                // Altar tile names carry the enum name, as in "Tile_ALTAR_" or "Tile_DARK_ALTAR_",
                // and all four must still be altars.
                Assert.Equal(4, Tiles().Count(t => t.name.StartsWith("Tile_" + altar + "_") && t.type == altar));
                if (attack)
                {
                    List<Tile> spots = Tiles().Where(t => t.name.StartsWith("Tile_SEEDER_AVAILABLE_")).ToList();
                    Assert.Equal(4, spots.Count);
                    // In attack the sage stands on one of the four seeder spots, with the other
                    // three still free.
                    Assert.Contains(sage, spots);
                    Assert.All(spots.Where(t => t != sage), t => Assert.Equal(TileType.SEEDER_AVAILABLE, t.type));
                    Assert.Equal(TileType.DARK_SAGE, TileLogic.instance.GetTileByName("Tile_DARK_SAGE").type);
                    // Row 6 and column 6 through the sage hold seeder spots.
                    Assert.Equal(TileType.SEEDER_AVAILABLE, At(sage.posX, 6).type);
                    Assert.Equal(TileType.SEEDER_AVAILABLE, At(6, sage.posY).type);
                }
                else
                {
                    Assert.Same(At(6, 6), sage);
                    // Every seeder spot is more than five steps from the sage at (6, 6) counting
                    // rows plus columns: (9, 9) is 6 away and passes, (8, 9) is 5 and fails.
                    Assert.All(Tiles().Where(t => t.type == TileType.SEEDER_AVAILABLE), t => Assert.True(System.Math.Abs(t.posX - 6) + System.Math.Abs(t.posY - 6) > 5));
                    // Only defend maps carry a purify spot.
                    Assert.Equal(type == "Defend", Tiles().Any(t => t.name == "Tile_PURIFY" && t.type == TileType.PURIFY_AVAILABLE));
                }
                // Saving and quitting returns to the menu for the next mode.
                Assert.Equal("", Play.Do("key P", "press SaveQuit"));
            }
        }

        [Fact]
        public void KeysZoomAndPanTheCameraUpToItsLimits()
        {
            Running();
            LevelCameraLogic camera = UILogic.instance.cameraLogic;

            // Z and PageDown grow the orthographic size, which zooms out; X and PageUp shrink it;
            // two seconds of holding reaches a limit.
            Hold("Z", 0.1f);
            Assert.InRange(Cam.orthographicSize, camera.zoomMin + 0.5f, camera.zoomMax - 0.5f);
            Hold("PageUp", 2);
            Assert.Equal(camera.zoomMin, Cam.orthographicSize, 3);
            Hold("PageDown", 0.1f);
            Assert.InRange(Cam.orthographicSize, camera.zoomMin + 0.5f, camera.zoomMax - 0.5f);
            Hold("X", 2);
            Assert.Equal(camera.zoomMin, Cam.orthographicSize, 3);
            Hold("Z", 2);
            Assert.Equal(camera.zoomMax, Cam.orthographicSize, 3);

            // The view's half width is orthographic size times aspect; at zoomMax 10 on 16:9 that
            // is about 17.8, so the camera stops 17.8 inside each side bound, and the half height
            // is the size itself.
            float halfWidth = camera.zoomMax * Cam.aspect;
            Assert.Equal(camera.rightBound - halfWidth, Hold("D", 4).x, 2);
            Assert.Equal(camera.leftBound + halfWidth, Hold("LeftArrow", 4).x, 2);
            Assert.Equal(camera.topBound - camera.zoomMax, Hold("W", 4).y, 2);
            Assert.Equal(camera.bottomBound + camera.zoomMax, Hold("DownArrow", 4).y, 2);
            // A short hold away from a limit moves more than 0.2 off it.
            Assert.True(Hold("RightArrow", 0.3f).x > camera.leftBound + halfWidth + 0.2f);
            Assert.True(Hold("UpArrow", 0.3f).y > camera.bottomBound + camera.zoomMax + 0.2f);
            Vector3 before = Cam.transform.position;
            Assert.True(Hold("A", 0.2f).x < before.x);
            Assert.True(Hold("S", 0.2f).y < before.y);
        }

        [Fact]
        public void MouseDragWheelAndPinchMoveAndZoomTheCamera()
        {
            Running();
            LevelCameraLogic camera = UILogic.instance.cameraLogic;
            Vector3 start = Cam.transform.position;
            // World units per screen pixel: with size 5 on a 720 pixel screen, 10 / 720 ≈ 0.014.
            float worldPerPixel = 2 * Cam.orthographicSize / Screen.height;

            // The pointer moves −100 and −40 pixels and the camera moves the opposite way, so the
            // map follows the pointer; a drag must not select a tile.
            Play.Do("drag 700 400 600 360");
            Assert.Equal(start.x + 100 * worldPerPixel, Cam.transform.position.x, 3);
            Assert.Equal(start.y + 40 * worldPerPixel, Cam.transform.position.y, 3);
            Assert.Null(UILogic.instance.canvas.buildMenu.currentTile);

            Play.Do("scroll -1");
            // The game starts at zoomMin; negative wheel zooms out one zoomStep per notch, −100
            // clamps at zoomMax and +2 zooms back in two steps.
            Assert.Equal(camera.zoomMin + camera.zoomStep, Cam.orthographicSize, 3);
            Play.Do("scroll -100");
            Assert.Equal(camera.zoomMax, Cam.orthographicSize, 3);
            Play.Do("scroll 2");
            Assert.Equal(camera.zoomMax - 2 * camera.zoomStep, Cam.orthographicSize, 3);

            Play.Do("pinch 1.05");
            // A pinch of 1.05 zooms in ten pinch steps, while 0.2 and 5 clamp at the limits.
            Assert.Equal(camera.zoomMax - 2 * camera.zoomStep - 10 * camera.pinchStep, Cam.orthographicSize, 3);
            Play.Do("pinch 0.2");
            Assert.Equal(camera.zoomMax, Cam.orthographicSize, 3);
            Play.Do("pinch 5");
            Assert.Equal(camera.zoomMin, Cam.orthographicSize, 3);
        }

        [Fact]
        public void CameraInputIsBlockedWhileTheMenuOrTheTutorialIntroIsOpen()
        {
            Play.Boot(platform: RuntimePlatform.WindowsPlayer);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            // Every camera input at once: pointer, drag, wheel, pinch and held zoom and pan keys.
            string[] input = { "mouse 640 360", "drag 700 400 600 360", "scroll -3", "pinch 0.5", "down Z", "wait 0.5", "up Z", "down D", "wait 0.5", "up D" };
            Vector3 position = Cam.transform.position;
            float size = Cam.orthographicSize;
            Play.Do(input);
            Assert.Equal(position, Cam.transform.position);
            Assert.Equal(size, Cam.orthographicSize);

            Play.StartGame();
            Assert.True(UILogic.instance.canvas.tutorialPanel.introPanel.activeSelf);
            // The tutorial intro confines the cursor but still blocks camera input.
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            position = Cam.transform.position;
            size = Cam.orthographicSize;
            Play.Do(input);
            Assert.Equal(position, Cam.transform.position);
            Assert.Equal(size, Cam.orthographicSize);
        }

        [Fact]
        public void TheMouseAtAScreenEdgeScrollsTheCamera()
        {
            Running();
            Vector3 start = Cam.transform.position;
            Play.Do("wait 1");
            Assert.Equal(start, Cam.transform.position);

            // Three pixels from the left edge scrolls left only; the pointer is then returned to
            // the centre so scrolling stops.
            Play.Do("mouse 3 360", "wait 0.2", "mouse 640 360");
            Vector3 left = Cam.transform.position;
            Assert.True(left.x < start.x);
            Assert.Equal(start.y, left.y, 4);
            // Screen y grows upward, so this corner is top right and scrolls right and up.
            Play.Do("mouse 1279 719", "wait 0.2", "mouse 640 360");
            Assert.True(Cam.transform.position.x > left.x);
            Assert.True(Cam.transform.position.y > left.y);
        }

        [Fact]
        public void DeveloperKeysChangeLanguageResourcesTimeScaleAndZoom()
        {
            Running(developer: true);
            MapResources resources = ResourceLogic.instance.availableResources;
            float seeds = resources.seeds, water = resources.water;

            // KeypadPlus adds 10 seeds and 10 water; two KeypadMinus presses leave 10 below the
            // start.
            Play.Do("key KeypadPlus");
            Assert.Equal(seeds + 10, resources.seeds, 3);
            Assert.Equal(water + 10, resources.water, 3);
            Play.Do("key KeypadMinus", "key KeypadMinus");
            Assert.Equal(seeds - 10, resources.seeds, 3);

            Play.Do("key Keypad5", "wait 0.1");
            Assert.Equal(5f, Time.timeScale);
            Play.Do("key Keypad0", "wait 0.1");
            Assert.Equal(0f, Time.timeScale);
            // Restores time scale 1 so later waits run at normal speed.
            Play.Do("key Keypad1");

            // L switches to Spanish and saves it; the pause menu text is read between two P
            // presses.
            Play.Do("key L");
            Assert.Equal(TextLanguage.ES, TextLogic.instance.currentLanguage);
            Assert.Equal(TextLanguage.ES, SaveData.GetSettingsData().language);
            Assert.Contains("Destruye todos los cuarteles oscuros.", Play.Do("key P", "look", "key P"));

            float size = Cam.orthographicSize;
            // Home starts a zoom that after six seconds is still running, between the start size
            // and zoomMax.
            Play.Do("key Home", "wait 6");
            Assert.True(UILogic.instance.cameraLogic.IsZooming());
            Assert.InRange(Cam.orthographicSize, size + 0.01f, UILogic.instance.cameraLogic.zoomMax - 0.1f);

            TutorialPanelLogic tutorial = UILogic.instance.canvas.tutorialPanel;
            Assert.True(tutorial.seederDialogPanel.activeSelf);
            // Backspace hides the interface and moves the tutorial to the barracks step, dropping
            // the seeders dialog.
            Play.Do("key Backspace", "wait 1");
            Assert.True(LevelLogic.instance.hideUI);
            Assert.Equal(TutorialStepClassic.BARRACKS, tutorial.stepClassic);
            Assert.DoesNotContain("seeders", Play.Do("look"));
        }

        [Fact]
        public void F9WipesTheSettingsAndTheSavedGameForTheNextRun()
        {
            Running(developer: true);
            string folder = Application.persistentDataPath;
            Assert.True(File.Exists(Path.Combine(folder, "Level.dat")));

            // F9 deletes the saved level and the settings key at once.
            Play.Do("key F9");
            Assert.False(File.Exists(Path.Combine(folder, "Level.dat")));
            Assert.False(PlayerPrefs.HasKey("SettingsData"));

            Assert.Contains("[Lang_en]", Play.Do("key P", "press SaveQuit", "look"));
            Play.Do("press Lang_en", "press Exit", "wait 2");
            Assert.True(Engine.quitRequested);
            var prefs = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
            // Passes when the prefs written at quit lack the settings or hold them without easy
            // completed, so the old settings are not saved back.
            Assert.False(prefs.TryGetValue("SettingsData", out string settings) && JsonUtility.FromJson<SettingsData>(settings).easyCompleted);
        }

        [Fact]
        public void HeldDigitsTransformTilesAndUnitKeysAdvanceBarracksAndKillUnits()
        {
            Running(developer: true);
            // Alpha7 makes a barracks, Alpha8 a dark barracks.
            Assert.Equal(TileType.BARRACKS, TapHolding("Alpha7", 8, 8));
            Assert.Equal(TileType.DARK_BARRACKS, TapHolding("Alpha8", 4, 4));
            Assert.Equal(0, Units(UnitLogic.instance.activeFriendlies));
            Assert.Equal(0, Units(UnitLogic.instance.activeEnemies));
            // Two presses each of N and M give one unit per side.
            Play.Do("key N", "key N", "key M", "key M", "wait 1");
            Assert.Equal(1, Units(UnitLogic.instance.activeFriendlies));
            Assert.Equal(1, Units(UnitLogic.instance.activeEnemies));
            // V removes friendly units only and B enemy units.
            Play.Do("key V", "wait 2");
            Assert.Equal(0, Units(UnitLogic.instance.activeFriendlies));
            Assert.Equal(1, Units(UnitLogic.instance.activeEnemies));
            Play.Do("key B", "wait 2");
            Assert.Equal(0, Units(UnitLogic.instance.activeEnemies));

            Assert.Equal(TileType.ROOTS, TapHolding("Alpha1", 4, 5));
            Assert.Equal(TileType.WATER_EXTRACTOR, TapHolding("Alpha2", 6, 4));
            // Holding the same digit again on the converted tile reverts it, as Alpha4 and Alpha6
            // show with the reverse order.
            Assert.Equal(TileType.WATER_AVAILABLE, TapHolding("Alpha2", 6, 4));
            Assert.Equal(TileType.NUTRIENT_EXTRACTOR, TapHolding("Alpha3", 4, 6));
            Assert.Equal(TileType.SEEDER_AVAILABLE, TapHolding("Alpha4", 6, 5));
            Assert.Equal(TileType.SEEDER, TapHolding("Alpha4", 6, 5));
            Assert.Equal(TileType.PROTECTOR, TapHolding("Alpha5", 6, 7));
            Assert.Equal(TileType.PURIFY_AVAILABLE, TapHolding("Alpha6", 7, 6));
            Assert.Equal(TileType.PURIFY, TapHolding("Alpha6", 7, 6));
            Assert.Equal(TileType.DARK_PROTECTOR, TapHolding("Alpha9", 3, 7));
            Assert.Equal(TileType.DARK_SAGE, TapHolding("Alpha0", 9, 5));
            Assert.Equal(TileType.EMPTY, TapHolding("Delete", 4, 5));
            // Developer taps must not open the build menu.
            Assert.Null(UILogic.instance.canvas.buildMenu.currentTile);
        }

        [Fact]
        public void DeveloperKeysDoNothingOutsideDeveloperMode()
        {
            Play.Boot();
            // F5 unlocks nothing outside developer mode.
            Play.Do("key F5");
            Assert.False(SaveData.GetSettingsData().easyCompleted);
            Play.StartGame();
            Play.Do("press IntroContinue");
            MapResources resources = ResourceLogic.instance.availableResources;
            float seeds = resources.seeds;
            float size = Cam.orthographicSize;

            // F9 is included; the settings key still being there shows it did nothing.
            Play.Do("key KeypadPlus", "key Keypad5", "key L", "key Backspace", "key Home", "key F9", "wait 0.1");
            Assert.Equal(seeds, resources.seeds, 3);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(TextLanguage.EN, TextLogic.instance.currentLanguage);
            Assert.False(LevelLogic.instance.hideUI);
            Assert.Equal(size, Cam.orthographicSize);
            Assert.True(PlayerPrefs.HasKey("SettingsData"));

            Tile root = TileLogic.instance.tutorialRoot;
            // A held digit is ignored and the tap opens the build menu on the tutorial root as
            // usual.
            Assert.Equal(TileType.EMPTY, TapHolding("Alpha5", root.posX, root.posY));
            Assert.Same(root, UILogic.instance.canvas.buildMenu.currentTile);
        }

        [Fact]
        public void ThePaletteFollowsTheWinFactorAndTintsTheBackground()
        {
            Running(developer: true);
            ColorLogic colors = ColorLogic.instance;
            // Loads the palettes from the data folder beside the test binaries; index 0 is the
            // first palette and index 3 the last.
            Player.GameData data = Player.GameData.Load(Path.Combine(AppContext.BaseDirectory, "data"));
            Color first = data.colors[0].backgroundColor, last = data.colors[3].backgroundColor;
            Assert.Equal(1, colors.GetColorNumber());
            Assert.Equal(first, Cam.backgroundColor);

            TapHolding("Alpha8", 4, 4);
            Play.Do("wait 0.1");
            // One dark barracks raises the palette to 2, four raise it to 3, and five to 4 after
            // nine seconds.
            Assert.Equal(2, colors.GetColorNumber());
            TapHolding("Alpha8", 3, 7);
            TapHolding("Alpha8", 4, 8);
            TapHolding("Alpha8", 8, 4);
            Play.Do("wait 0.1");
            Assert.Equal(3, colors.GetColorNumber());
            TapHolding("Alpha8", 9, 5);
            Play.Do("wait 9");
            Assert.Equal(4, colors.GetColorNumber());
            // Fraction of the way from the first background to the last, by the summed RGB
            // distance: first (0, 0, 0), last (1, 1, 1) and current (0.1, 0.1, 0.1) give 0.3 / 3 =
            // 0.1. A small fraction shows the colour changes gradually.
            float blended = Distance(first, Cam.backgroundColor) / Distance(first, last);
            Assert.InRange(blended, 0.005f, 0.2f);

            // Five protectors placed near the sage bring the palette back to 1.
            TapHolding("Alpha5", 6, 7);
            TapHolding("Alpha5", 6, 5);
            TapHolding("Alpha5", 7, 6);
            TapHolding("Alpha5", 5, 6);
            TapHolding("Alpha5", 8, 8);
            Play.Do("wait 0.1");
            Assert.Equal(1, colors.GetColorNumber());
        }

        [Fact]
        public void DeveloperPaletteKeysRepaintAtOnceAndRReturnsToTheWinFactor()
        {
            Running(developer: true);
            Player.GameData data = Player.GameData.Load(Path.Combine(AppContext.BaseDirectory, "data"));
            string[] keys = { "T", "Y", "U", "I" };
            for (int i = 0; i < 4; i++)
            {
                Play.Do("key " + keys[i], "wait 1");
                Assert.Equal(i + 1, ColorLogic.instance.GetColorNumber());
                Assert.Equal(data.colors[i].backgroundColor, Cam.backgroundColor);
                Assert.Equal(data.colors[i].grassColor, ColorLogic.instance.configColor.grassColor);
            }

            // R returns to palette 1, with the background still only 0.1 to 10 percent of the way
            // back from the fourth.
            Play.Do("key R", "wait 1");
            Assert.Equal(1, ColorLogic.instance.GetColorNumber());
            float blended = Distance(data.colors[3].backgroundColor, Cam.backgroundColor) / Distance(data.colors[3].backgroundColor, data.colors[0].backgroundColor);
            Assert.InRange(blended, 0.001f, 0.1f);
        }

        /// <summary>
        /// Sums the absolute red, green and blue differences, ignoring alpha.
        /// </summary>
        static float Distance(Color a, Color b) => Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b);
    }
}
