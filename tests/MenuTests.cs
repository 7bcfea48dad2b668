/*
 * End-to-end menu, pause, save/load and screenshot checks, each driven through Play.Boot,
 * Play.StartGame and Play.Do commands. The results are read from the look text, from singletons
 * such as LevelLogic.instance and StateManager.instance, from the saved settings and from the
 * recorded Analytics.events. The helpers read saved settings, edit them so modes unlock without
 * being played, filter analytics events by name, and play Defend up to the first dark barracks
 * arrival. Save tests give each boot a fresh data folder from Play.NewFolder, and booting again
 * with that folder stands for the next launch.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Game;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        static SettingsData Settings => SaveData.GetSettingsData();

        static bool Paused => StateManager.instance.paused;

        /// <summary>
        /// Filters the recorded analytics events by name. Tests clear the list first, so the counts
        /// cover only the steps that follow.
        /// </summary>
        static (string name, System.Collections.Generic.IDictionary<string, object> data)[] Events(string name)
        {
            return Analytics.events.Where(e => e.name == name).ToArray();
        }

        /// <summary>
        /// Loads the settings, applies the change and saves them back, which lets a test mark modes
        /// completed without playing them. The menus pick up the saved values the next time they
        /// are opened.
        /// </summary>
        static void Change(System.Action<SettingsData> change)
        {
            SettingsData data = SaveData.GetSettingsData();
            change(data);
            SaveData.SaveSettingsData(data);
        }

        /// <summary>
        /// Starts Defend Normal and builds roots on the tutorial tile. It then moves spawnTime to
        /// one second before the first arrival, so the next three seconds bring at least one dark
        /// barracks. Callers first mark Easy and Normal completed so that Defend can be started.
        /// </summary>
        static void PlayDefendUntilDarkBarracksArrive()
        {
            Play.StartGame("Defend", "Normal");
            Tile root = TileLogic.instance.tutorialRoot;
            Play.Do("press IntroContinue", "wait 1", "tap " + root.posX + " " + root.posY, "press Roots", "wait 1");
            LevelLogic.instance.spawnTime = LevelLogic.instance.arriveList[0] - 1;
            Play.Do("wait 3");
            Assert.True(LevelLogic.instance.darkBarracksSpawned > 0);
        }

        // MAIN MENU -------------------------------------------------------------------------------

        [Fact]
        public void ChosenLanguageTranslatesTheTextsAndIsSaved()
        {
            Play.Boot();

            // Picking a language on the first screen also clears firstPlay.
            string shown = Play.Do("press Lang_es", "press Settings", "look");

            Assert.Equal(TextLanguage.ES, Settings.language);
            Assert.False(Settings.firstPlay);
            Assert.Contains("SONIDO ACTIVADO", shown);
            // Switching back to English through the Language button updates the open settings
            // screen, including its Controls button.
            shown = Play.Do("press Language", "press Lang_en", "look");
            Assert.Contains("SOUND ON", shown);
            Assert.Contains("[Controls]", shown);
        }

        [Fact]
        public void SoundButtonMutesEverySoundAndIsSaved()
        {
            Play.Boot();
            AudioSource ui = UILogic.instance.GetComponent<AudioSource>();

            string shown = Play.Do("press Lang_en", "press Settings", "press Sound", "look");

            // The saved flag, the UI AudioSource's mute and the button label change together, and
            // a second press reverses all three.
            Assert.True(Settings.muteSounds);
            Assert.True(ui.mute);
            Assert.Contains("SOUND OFF", shown);
            shown = Play.Do("press Sound", "look");
            Assert.False(Settings.muteSounds);
            Assert.False(ui.mute);
            Assert.Contains("SOUND ON", shown);
        }

        [Fact]
        public void ControlsSwitchMovesToTheOtherCanvasWithTheMarkersAndTutorialStep()
        {
            Play.Boot();
            // Marks Classic Easy and Normal completed so Defend Normal can be started.
            Change(s => s.easyCompleted = s.normalCompleted = true);
            PlayDefendUntilDarkBarracksArrive();
            TutorialStepDefend step = UILogic.instance.canvas.tutorialPanel.stepDefend;
            var markers = UILogic.instance.canvas.notificationPanel.enemyMarkers.ToList();
            // Pauses, saves to the main menu and opens the interface choice. The PC canvas is the
            // one in use at this point.
            Play.Do("key P", "press SaveQuit", "wait 1", "press Settings", "press Controls", "press SelectControls");
            Assert.Same(UILogic.instance.pcCanvas, UILogic.instance.canvas);

            // Confirming the interface in use changes nothing.
            Play.Do("press ControlsPC", "press SelectControls", "wait 1");
            Assert.Same(UILogic.instance.pcCanvas, UILogic.instance.canvas);
            Assert.Equal(step, UILogic.instance.canvas.tutorialPanel.stepDefend);
            Assert.Equal(markers, UILogic.instance.canvas.notificationPanel.enemyMarkers);

            // Choosing mobile makes UILogic.instance.canvas the mobile canvas and hides the PC
            // one. The tutorial step and the enemy markers list are carried over unchanged.
            string shown = Play.Do("press ControlsMobile", "press SelectControls", "wait 1", "look");

            Assert.True(Settings.mobileInterface);
            Assert.Same(UILogic.instance.mobileCanvas, UILogic.instance.canvas);
            Assert.False(UILogic.instance.pcCanvas.gameObject.activeSelf);
            // The step must be past INTRO_DIALOG, and the markers must be non-empty, so that the
            // equality checks really show state being carried over.
            Assert.NotEqual(TutorialStepDefend.INTRO_DIALOG, step);
            Assert.Equal(step, UILogic.instance.canvas.tutorialPanel.stepDefend);
            Assert.NotEmpty(markers);
            Assert.Equal(markers, UILogic.instance.canvas.notificationPanel.enemyMarkers);
            Assert.Contains("[Controls]", shown);
            // Back in the main menu Continue is still offered, so the running game survived the
            // switch.
            Assert.Contains("[Continue]", Play.Do("press SettingsBack", "look"));
        }

        [Fact]
        public void NewGameOverARunningGameAsksForConfirmation()
        {
            Play.Boot();
            Play.StartGame();
            // Leaves a game running behind the main menu, which is what makes New Game ask for
            // confirmation.
            Play.Do("key P", "press SaveQuit", "wait 1");

            string shown = Play.Do("press NewGame", "wait 1", "look");

            Assert.Contains("[Yes]", shown);
            Assert.DoesNotContain("[Classic]", shown);
            // No closes the question without opening the mode list. Pressing New Game again and
            // answering Yes opens it.
            shown = Play.Do("press No", "wait 1", "look");
            Assert.DoesNotContain("[Yes]", shown);
            Assert.DoesNotContain("[Classic]", shown);
            shown = Play.Do("press NewGame", "press Yes", "wait 1", "look");
            Assert.DoesNotContain("[Yes]", shown);
            Assert.Contains("[Classic]", shown);
        }

        [Fact]
        public void DefendUnlocksAfterClassicNormalAndAttackAfterDefendNormal()
        {
            Play.Boot();
            MainMenuPanelLogic menu = UILogic.instance.canvas.mainMenuPanel;
            // Both later modes start locked, and pressing them opens no difficulty list.
            Play.Do("press Lang_en", "press NewGame");
            Assert.True(menu.lockTypeDefense.activeSelf);
            Assert.True(menu.lockTypeAttack.activeSelf);
            Assert.DoesNotContain("[Normal]", Play.Do("press Defend", "press Attack", "wait 1", "look"));

            // Completing Classic Normal unlocks Defend, whose list offers Normal but not Easy,
            // while Attack stays locked.
            Change(s => s.normalCompleted = true);
            Play.Do("press TypeBack", "press NewGame");
            Assert.False(menu.lockTypeDefense.activeSelf);
            Assert.True(menu.lockTypeAttack.activeSelf);
            Assert.DoesNotContain("[Normal]", Play.Do("press Attack", "wait 1", "look"));
            string shown = Play.Do("press Defend", "wait 1", "look");
            Assert.Contains("[Normal]", shown);
            Assert.DoesNotContain("[Easy]", shown);

            // Completing Defend Normal unlocks Attack as soon as ModeBack returns to the type
            // list, and Attack offers Hard.
            Change(s => s.normalDefendCompleted = true);
            Play.Do("press ModeBack");
            Assert.False(menu.lockTypeAttack.activeSelf);
            Assert.Contains("[Hard]", Play.Do("press Attack", "wait 1", "look"));
        }

        [Fact]
        public void DefendAndAttackObjectivesShowTheirOwnModesBonusTime()
        {
            Play.Boot();
            // Unlocks every mode so each difficulty's objective can be read. In both modes Hard
            // allows 300 seconds more than Normal, and Attack allows 180 seconds more than Defend.
            Change(s => s.easyCompleted = s.normalCompleted = s.normalDefendCompleted = s.normalAttackCompleted = true);
            Play.Do("press Lang_en", "press NewGame", "press Defend");

            Assert.Contains("Bonus: win in under 900 seconds.", Play.Do("press Normal", "look"));
            Assert.Contains("Bonus: win in under 1200 seconds.", Play.Do("press Hard", "look"));
            Play.Do("press ModeBack", "press Attack");
            Assert.Contains("Bonus: win in under 1080 seconds.", Play.Do("press Normal", "look"));
            Assert.Contains("Bonus: win in under 1380 seconds.", Play.Do("press Hard", "look"));
        }

        [Fact]
        public void FirstPlayZoomsIntoTheBuiltMapAndALaterPlayCountsTheAbandonedGameAsLost()
        {
            Play.Boot();
            // Cleared after boot so only this test's events are counted.
            Analytics.events.Clear();
            Tile sage = TileLogic.instance.sageTile;

            Play.StartGame();

            Assert.True(LevelLogic.instance.gameStarted);
            // The first game keeps the map built at boot, so the sage tile is the same object. The
            // later new game rebuilds it, so the sage tile object changes.
            Assert.Same(sage, TileLogic.instance.sageTile);
            Assert.Equal(0, Settings.gamesLost);
            Assert.Equal(1, Settings.gamesStarted);
            Assert.Empty(Events("RestartGame"));
            Assert.Equal(true, Events("StartGame").Single().data["FirstGame"]);

            // Abandoning the running game through New Game and Yes counts it as lost and starts
            // game number two.
            Play.Do("key P", "press SaveQuit", "wait 1", "press NewGame", "press Yes", "press Classic", "press Easy", "press Play", "wait 8");

            Assert.True(LevelLogic.instance.gameStarted);
            Assert.NotSame(sage, TileLogic.instance.sageTile);
            Assert.Equal(1, Settings.gamesLost);
            Assert.Equal(2, Settings.gamesStarted);
            var restart = Events("RestartGame").Single().data;
            // Play.StartGame with no arguments gave an EASY game, as the saved-game test also
            // checks, and the new game was chosen as Classic Easy.
            Assert.Equal("EASY", restart["OldGameMode"]);
            Assert.Equal("EASY", restart["NewGameMode"]);
            Assert.Equal(false, Events("StartGame").Last().data["FirstGame"]);
        }

        [Fact]
        public void ContinueResumesTheGameLeftFromThePauseMenu()
        {
            Play.Boot();
            Play.StartGame();
            Play.Do("key P", "press SaveQuit", "wait 1");
            // Game time is read while the game sits paused behind the menu. It must then grow by
            // more than one second during the two seconds after Continue.
            float time = LevelLogic.instance.gameTime;
            Assert.True(Paused);

            Play.Do("press Continue", "wait 2");

            Assert.False(Paused);
            Assert.False(UILogic.instance.canvas.mainMenuPanel.gameObject.activeSelf);
            Assert.True(LevelLogic.instance.gameTime > time + 1);
        }

        [Fact]
        public void ExitQuitsAfterASecondAndReportsOnlyARunningGame()
        {
            var output = new StringWriter();
            Play.Boot();
            Play.Do("press Lang_en");
            Analytics.events.Clear();
            // Execute returns true while the application keeps running. After Exit the quit comes
            // between 0.8 and 1.2 seconds, so the second wait returns false.
            Assert.True(Player.Commands.Execute("press Exit", output));
            Assert.True(Player.Commands.Execute("wait 0.8", output));
            Assert.False(Player.Commands.Execute("wait 0.4", output));
            // No ExitGame event is sent from the fresh menu. After a game has been played,
            // quitting sends exactly one.
            Assert.Empty(Events("ExitGame"));

            Play.Boot();
            Play.StartGame();
            Play.Do("key P", "press SaveQuit", "wait 1");
            Assert.True(Player.Commands.Execute("press Exit", output));
            Assert.False(Player.Commands.Execute("wait 2", output));
            Assert.Single(Events("ExitGame"));
        }

        // PAUSE -----------------------------------------------------------------------------------

        [Fact]
        public void PauseStopsTheGameAndShowsObjectivesAndGameTime()
        {
            Play.Boot();
            Play.StartGame();
            Play.Do("press IntroContinue");
            // 74.9 seconds must appear as 1:14, so the shown time is truncated rather than
            // rounded.
            LevelLogic.instance.gameTime = 74.9f;

            string shown = Play.Do("key P", "look");

            Assert.True(Paused);
            Assert.Contains("Destroy every dark barracks.", shown);
            Assert.Contains("Bonus: win in under 900 seconds.", shown);
            Assert.Contains("Game time: 1:14", shown);
            float time = LevelLogic.instance.gameTime;
            // While paused, five seconds of waiting leave the game time unchanged.
            Play.Do("wait 5");
            Assert.Equal(time, LevelLogic.instance.gameTime);

            Play.Do("press Resume", "wait 1");
            Assert.False(Paused);
            Assert.True(LevelLogic.instance.gameTime > time);
            // The Pause button and key P toggle the same paused state, and the pause panel with
            // it.
            Play.Do("press Pause", "wait 1");
            Assert.True(Paused);
            Assert.True(UILogic.instance.canvas.pausePanel.gameObject.activeSelf);
            Play.Do("key P", "wait 1");
            Assert.False(Paused);
            Assert.False(UILogic.instance.canvas.pausePanel.gameObject.activeSelf);
        }

        [Fact]
        public void ReturnConfirmsTheIntroWhileEscapeAndSpaceOpenThePause()
        {
            Play.Boot();
            Play.StartGame();

            // On the intro dialog, Return confirms it, moving the Classic tutorial to ROOTS
            // without pausing.
            Play.Do("key Return", "wait 1");

            Assert.Equal(TutorialStepClassic.ROOTS, UILogic.instance.canvas.tutorialPanel.stepClassic);
            Assert.False(Paused);
            Play.Do("key Escape", "wait 1");
            Assert.True(Paused);
            Play.Do("key Escape", "wait 1");
            Assert.False(Paused);
            // Once no dialog is open, Space opens the pause and the following Return does not
            // close it.
            Play.Do("key Space", "key Return", "wait 1");
            Assert.True(Paused);
        }

        [Fact]
        public void PauseSoundButtonMutesAndIsSaved()
        {
            Play.Boot();
            Play.StartGame();
            AudioSource ui = UILogic.instance.GetComponent<AudioSource>();

            string shown = Play.Do("key P", "press PauseSound", "look");

            Assert.True(Settings.muteSounds);
            Assert.True(ui.mute);
            // The pause menu uses its own label casing, Sound off, unlike SOUND OFF in the main
            // settings.
            Assert.Contains("Sound off", shown);
            Play.Do("press PauseSound");
            Assert.False(Settings.muteSounds);
            Assert.False(ui.mute);
        }

        [Fact]
        public void SaveAndQuitOpensTheMainMenuWithContinue()
        {
            Play.Boot();
            Play.StartGame();

            // Save and quit hides the pause panel but leaves the game paused behind a main menu
            // that offers Continue.
            string shown = Play.Do("key P", "press SaveQuit", "wait 1", "look");

            Assert.False(UILogic.instance.canvas.pausePanel.gameObject.activeSelf);
            Assert.True(Paused);
            Assert.Contains("[Continue]", shown);
            Assert.Contains("[NewGame]", shown);
        }

        [Fact]
        public void RestartAfterConfirmationStartsANewGameCountedAsLost()
        {
            Play.Boot();
            Play.StartGame();
            Tile sage = TileLogic.instance.sageTile;
            Analytics.events.Clear();
            // Restart first asks for confirmation, and cancelling closes the question without
            // restarting.
            Assert.Contains("[RestartConfirm]", Play.Do("key P", "press Restart", "look"));
            Assert.DoesNotContain("[RestartConfirm]", Play.Do("press RestartCancel", "wait 1", "look"));

            // A confirmed restart starts a new, unpaused game on a new map. It counts the old game
            // as lost, sends one RestartGame event and resets the tutorial to the intro.
            Play.Do("press Restart", "press RestartConfirm", "wait 8");

            Assert.True(LevelLogic.instance.gameStarted);
            Assert.False(Paused);
            Assert.NotSame(sage, TileLogic.instance.sageTile);
            Assert.Equal(1, Settings.gamesLost);
            Assert.Equal(2, Settings.gamesStarted);
            Assert.Single(Events("RestartGame"));
            Assert.Equal(TutorialStepClassic.INTRO_DIALOG, UILogic.instance.canvas.tutorialPanel.stepClassic);
        }

        // SAVE AND LOAD ---------------------------------------------------------------------------

        [Fact]
        public void ASavedGameIsLoadedOnTheNextStart()
        {
            // A fresh folder keeps this test's save files apart, and booting again with it stands
            // for the next launch.
            string data = Play.NewFolder();
            Play.Boot(data: data);
            Play.StartGame();
            Play.Do("press IntroContinue", "wait 1");
            Tile root = TileLogic.instance.tutorialRoot;
            Play.Do("tap " + root.posX + " " + root.posY, "press Roots", "wait 20");
            // maxSeeders is set by hand so the reload can show that this field is saved too.
            LevelLogic.instance.maxSeeders = 2;
            // Pausing writes the save files checked below.
            Play.Do("key P");
            LevelLogic level = LevelLogic.instance;
            int roots = level.constructed.roots;
            float time = level.gameTime;
            float seeds = ResourceLogic.instance.availableResources.seeds;
            Assert.Equal(TileType.ROOTS, root.type);
            Assert.Equal(TutorialStepClassic.WATER, UILogic.instance.canvas.tutorialPanel.stepClassic);
            // The level, tiles and units files must all begin with the same fixed nine bytes.
            foreach (string file in new[] { "Level.dat", "Tiles.dat", "Units.dat" })
                Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 255, 255, 255, 255 }, File.ReadAllBytes(Path.Combine(data, file)).Take(9).ToArray());

            // Boot returns text as well, so its output and the following look are checked
            // together.
            string shown = Play.Boot(data: data) + Play.Do("look");

            Assert.Contains("[Continue]", shown);
            level = LevelLogic.instance;
            Assert.True(level.loaded);
            Assert.Equal(GameMode.EASY, level.gameMode);
            Assert.Equal(roots, level.constructed.roots);
            Assert.Equal(time, level.gameTime);
            Assert.Equal(2, level.maxSeeders);
            Assert.Equal(seeds, ResourceLogic.instance.availableResources.seeds);
            Assert.Equal(TileType.ROOTS, TileLogic.instance.GetTile(root.posX, root.posY).type);
            Assert.Equal(TutorialStepClassic.WATER, UILogic.instance.canvas.tutorialPanel.stepClassic);
            Play.Do("press Continue", "wait 1");
            // The loaded game resumes after Continue, and its clock moves on from the saved time.
            Assert.True(level.gameTime > time);
        }

        [Fact]
        public void ADefendGameWithDarkBarracksIsSavedOnPauseAndLoaded()
        {
            string data = Play.NewFolder();
            Play.Boot(data: data);
            Change(s => s.easyCompleted = s.normalCompleted = true);
            PlayDefendUntilDarkBarracksArrive();
            LevelLogic level = LevelLogic.instance;
            int spawned = level.darkBarracksSpawned;
            // The arrival order, the dark barracks positions, the marker count and the tutorial
            // step are recorded to compare after the reload.
            var order = level.arriveOrder.ToList();
            var dark = TileLogic.instance.tiles.SelectMany(r => r).Where(t => t.type == TileType.DARK_BARRACKS).Select(t => (t.posX, t.posY)).ToList();
            int markers = UILogic.instance.canvas.notificationPanel.enemyMarkers.Count;
            TutorialStepDefend step = UILogic.instance.canvas.tutorialPanel.stepDefend;

            string shown = Play.Do("key P", "look");

            // A Defend game shows its own objective in the pause menu.
            Assert.Contains("Hold out until every dark barracks is destroyed.", shown);
            Assert.Contains("Bonus: win in under 900 seconds.", shown);
            // Booting with the same folder loads the game that the pause saved.
            Play.Boot(data: data);
            level = LevelLogic.instance;
            Assert.True(level.loaded);
            Assert.Equal(GameMode.DEFEND_NORMAL, level.gameMode);
            Assert.Equal(spawned, level.darkBarracksSpawned);
            Assert.Equal(order, level.arriveOrder);
            Assert.Equal(dark, TileLogic.instance.tiles.SelectMany(r => r).Where(t => t.type == TileType.DARK_BARRACKS).Select(t => (t.posX, t.posY)).ToList());
            Assert.Equal(markers, UILogic.instance.canvas.notificationPanel.enemyMarkers.Count);
            Assert.Equal(step, UILogic.instance.canvas.tutorialPanel.stepDefend);
        }

        [Fact]
        public void ARunningGameIsSavedEveryThirtySeconds()
        {
            Play.Boot();
            Play.StartGame();
            string level = Path.Combine(Application.persistentDataPath, "Level.dat");
            // The file is deleted first, so its later existence proves a new save. There is none
            // after 20 seconds but there is one by 35, which fits a save every 30 seconds.
            File.Delete(level);

            Play.Do("wait 20");
            Assert.False(File.Exists(level));
            Play.Do("wait 15");
            Assert.True(File.Exists(level));
        }

        [Fact]
        public void SettingsAreKeptForTheNextStart()
        {
            string data = Play.NewFolder();
            Play.Boot(data: data);
            Play.Do("press Lang_es", "press Settings", "press Sound");

            // Spanish and mute were saved, so after the reboot the language picker is skipped and
            // both settings come back.
            string shown = Play.Boot(data: data) + Play.Do("look");

            Assert.DoesNotContain("[Lang_en]", shown);
            Assert.Contains("[NewGame]", shown);
            Assert.Equal(TextLanguage.ES, TextLogic.instance.currentLanguage);
            Assert.Contains("SONIDO DESACTIVADO", Play.Do("press Settings", "look"));
            Assert.True(UILogic.instance.GetComponent<AudioSource>().mute);
        }

        // SCREENSHOTS -----------------------------------------------------------------------------

        [Fact]
        public void Keys6To8SaveScreenshotsAtOneTwoAndFourTimesTheScreen()
        {
            string data = Play.NewFolder();
            Play.Boot(data: data);
            // The count is read before the keys are pressed, so the test knows which numbered
            // files are new.
            int first = Screenshot.count;

            Play.Do("key Alpha6", "key Alpha7", "key Alpha8");

            for (int i = 0; i < 3; i++)
            {
                byte[] png = File.ReadAllBytes(Path.Combine(data, "Screenshot_" + (first + i) + ".png"));
                // A PNG stores its width and height as big-endian 32-bit integers at byte offsets
                // 16 and 20, inside the IHDR chunk.
                int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
                int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
                // Alpha6, Alpha7 and Alpha8 scale the screen by 1, 2 and 4. For example, an
                // 800-pixel-wide screen gives images 800, 1600 and 3200 wide.
                Assert.Equal(Screen.width << i, width);
                Assert.Equal(Screen.height << i, height);
            }
        }
    }
}
