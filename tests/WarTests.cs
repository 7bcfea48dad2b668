/*
 * Drives the game through the Play harness to check the defend war. It covers a dark barracks
 * arriving once the player builds, and its soldiers and heavy wearing the base down to a defeat.
 * It also covers expansion after a grace period, defeat and victory flows with scoring, saved
 * records and unlocks, and reporting wins to Steam and to mobile achievements. Each test boots
 * afresh, then moves time forward with "wait" commands or by writing Level.spawnTime directly.
 * Results are read from the LevelLogic, TileLogic and UILogic singletons, the Analytics event list
 * and SaveData, so every helper here must run after a boot.
 */
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Analytics;
using Game;
using Xunit;

namespace Tests
{
    public class WarTests
    {
        /// <summary>
        /// Both properties are read again on every access, so they follow whatever singletons the
        /// latest boot created.
        /// </summary>
        static LevelLogic Level => LevelLogic.instance;
        static CanvasLogic Canvas => UILogic.instance.canvas;

        /// <summary>Boots in developer mode, unlocks defend with F5 and starts a defend normal game.</summary>
        static void StartDefend()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame("Defend", "Normal");
            // Both opening panels are pressed away so every defend test starts from the same
            // point.
            Play.Do("press IntroContinue", "press PurifyContinue");
        }

        static void BuildRootsBySage()
        {
            Tile sage = TileLogic.instance.sageTile;
            // Taps the tile one column right of the sage on the same row and builds Roots there;
            // for a sage at (6, 6) the command is "tap 7 6". The tests use this as the player's
            // first building.
            Play.Do("tap " + (sage.posX + 1) + " " + sage.posY, "press Roots", "wait 1");
        }

        static string LastEvent()
        {
            // The newest event sits at index Count - 1; with no events that index is -1 and the
            // read fails, so call this only after an event is expected.
            return Analytics.events[Analytics.events.Count - 1].name;
        }

        static Tile[] DarkBarracksTiles()
        {
            // Flattens the grid and keeps the DARK_BARRACKS tiles; the array is rebuilt on each
            // call, so it always reflects the current map.
            return TileLogic.instance.tiles.SelectMany(row => row).Where(t => t.type == TileType.DARK_BARRACKS).ToArray();
        }

        [Fact]
        public void ADarkBarracksArrivesOnceBuildingStartedWithAMarkerAnEventAndAWarningForStayWarning()
        {
            StartDefend();
            // Half a second before the first arrival, so the one second wait passes that moment;
            // the next assertion shows the arrival still holds back until the player builds.
            Level.spawnTime = Level.arriveList[0] - 0.5f;
            Play.Do("wait 1");
            Assert.Equal(0, Level.darkBarracksSpawned);

            // Building is what releases the waiting arrival.
            BuildRootsBySage();

            Assert.Equal(1, Level.darkBarracksSpawned);
            Assert.Single(DarkBarracksTiles());
            // The new tile must be the one the AI keeps as its first dark barracks.
            Assert.Equal(DarkBarracksTiles()[0], Level.GetComponent<AI>().darkBarracksTiles[0].parentTile);
            Assert.Single(Canvas.notificationPanel.GetComponentsInChildren<EnemyMarker>());
            Assert.Contains(Analytics.events, e => e.name == "SpawnDarkBarracks");
            Assert.Contains("Dark barracks are arriving!", Play.Do("look"));
            // One second short of stayWarning keeps the warning visible, and 1.5 more seconds
            // passes its end; with stayWarning 5 the panel is checked at 4 and 5.5 seconds.
            Play.Do("wait " + (UILogic.instance.config.stayWarning - 1));
            Assert.True(Canvas.warningPanel.gameObject.activeSelf);
            Play.Do("wait 1.5");
            Assert.False(Canvas.warningPanel.gameObject.activeSelf);
        }

        [Fact]
        public void TheDarkBarracksSendsSoldiersThenAHeavyThatDestroyStructuresUntilTheSageFallsInDefeat()
        {
            StartDefend();
            BuildRootsBySage();
            // Exactly at the first arrival time, so the barracks comes without delay.
            Level.spawnTime = Level.arriveList[0];
            ConfigLevel config = Level.config;
            // With a cycle of 10 this is "wait 61": three soldiers and no heavy by then, and one
            // more cycle adds the heavy.
            Play.Do("wait " + (30 + 3 * config.darkBarracks_cycle + 1));

            Unit[] units = UnitLogic.instance.activeEnemies.OfType<Unit>().ToArray();
            Assert.Equal(3, units.Count(u => u is DarkSoldier));
            Assert.DoesNotContain(units, u => u is DarkHeavy);
            Assert.All(units, u => Assert.Equal(config.darkSoldier_life, u.maxHealth));
            Play.Do("wait " + config.darkBarracks_cycle);
            DarkHeavy heavy = UnitLogic.instance.activeEnemies.OfType<DarkHeavy>().Single();
            Assert.Equal(config.darkHeavy_life, heavy.maxHealth);

            // At most 12 steps of 10 seconds, stopping as soon as the game ends.
            for (int i = 0; i < 12 && Level.gameStarted; i++)
                Play.Do("wait 10");

            Assert.False(Level.gameStarted);
            Assert.True(Level.endStats.structuresLosts > 1);
            Assert.Equal(TileType.EMPTY, TileLogic.instance.sageTile.type);
            Assert.Contains("Defeat: your sage has fallen.", Play.Do("look"));
            Assert.Equal(2, SaveData.GetSettingsData().gamesLost);
            Assert.Equal("LostGame", LastEvent());
            // A lost game leaves no saved level to continue.
            Assert.False(SaveData.IsLevelSaved());
        }

        [Fact]
        public void OutsideEasyTheDarkBarracksExpandsAfterItsGraceAndTheModesExpandTime()
        {
            StartDefend();
            BuildRootsBySage();
            Level.spawnTime = Level.arriveList[0];
            Play.Do("wait 1");
            EnemyMarker marker = DarkBarracksTiles().Single().GetComponent<DarkBarracks>().enemyMarker;
            // Units are killed every 10 seconds (developer B), so the sage outlasts the wait.
            float wait = 30 + Level.config.expandsDefendNormal - 2;
            for (; wait > 10; wait -= 10)
                Play.Do("wait 10", "key B");
            Play.Do("wait " + wait);
            Assert.Equal(1, marker.count);

            // These two seconds cross the expansion time.
            Play.Do("wait 2");

            // The expansion shares the first barracks' marker, whose count goes from 1 to 2.
            Assert.Equal(2, DarkBarracksTiles().Count(t => t.GetComponent<DarkBarracks>().enemyMarker == marker));
            Assert.Equal(2, marker.count);
        }

        [Fact]
        public void F2ShowsDefeatWhoseRetryReplaysTheModeAndWhoseContinueOffersTheGameTypes()
        {
            StartDefend();
            Play.Do("key F2", "wait 1");
            Assert.False(Level.gameStarted);
            Assert.Equal(2, SaveData.GetSettingsData().gamesLost);
            Assert.Equal("LostGame", LastEvent());

            // The 6 seconds let the replayed game load; gamesStarted counts the retry as the
            // second game.
            Play.Do("press Retry", "wait 6");
            Assert.True(Level.gameStarted);
            Assert.Equal(GameMode.DEFEND_NORMAL, Level.gameMode);
            Assert.Equal(2, SaveData.GetSettingsData().gamesStarted);

            // Loses the replay too, then Continue is expected to return to the game type menu.
            Play.Do("press IntroContinue", "press PurifyContinue", "key F2", "wait 1", "press DefeatContinue", "wait 6");
            string shown = Play.Do("look");
            Assert.False(Level.gameStarted);
            Assert.Contains("[Classic]", shown);
            Assert.Contains("[Defend]", shown);
        }

        [Fact]
        public void DestroyingTheLastDarkBarracksAfterAllArrivalsWinsScoresRecordsAndUnlocksTheNextMode()
        {
            StartDefend();
            BuildRootsBySage();
            Level.spawnTime = Level.arriveList[0];
            Play.Do("wait 0.5");
            DarkBarracksTiles()[0].TakeDamage(1000);
            Play.Do("wait 0.5");
            // Destroying one barracks while arrivals remain must not end the game.
            Assert.True(Level.gameStarted);

            // A spawn time past the sum of all arrival times makes every remaining arrival due;
            // the first barracks is already gone, so the map holds one fewer than arriveList.
            Level.spawnTime = Level.arriveList.Sum() + 1;
            Play.Do("wait 0.5");
            Assert.Equal(Level.arriveList.Count, DarkBarracksTiles().Length + 1);
            foreach (Tile t in DarkBarracksTiles())
                t.TakeDamage(1000);
            Play.Do("wait 0.5");

            ConfigLevel config = Level.config;
            // Base score plus bonusPerSecond for each whole second left of the time limit, plus
            // bonusPerAltar for four altars; for example 1000 + 10 × (600 − 45) + 50 × 4 = 6750
            // when 45.7 seconds have passed.
            int score = config.baseScore + config.bonusPerSecond * (config.bonus_timeDefendNormal - Mathf.FloorToInt(Level.gameTime)) + config.bonusPerAltar * 4;
            SettingsData data = SaveData.GetSettingsData();
            Assert.False(Level.gameStarted);
            Assert.False(SaveData.IsLevelSaved());
            Assert.Equal(1, data.gamesWon);
            Assert.True(data.normalDefendCompleted && data.normalDefendBonus1 && data.normalDefendBonus2);
            Assert.Equal(score, data.normalDefendBestScore);
            var win = Analytics.events.Last(e => e.name == "WinGame").data;
            Assert.Equal(score, win["Score"]);
            Assert.Equal(true, win["FirstWin"]);
            // Spaces and colons are stripped so the score matches however the label spaces it,
            // e.g. "Score: 6750".
            Assert.Contains("Score" + score, Play.Do("look").Replace(" ", "").Replace(":", ""));

            // Winning defend normal is expected to select attack normal as the next mode.
            Play.Do("press VictoryContinue", "wait 6");
            Assert.Equal(GameMode.ATTACK_NORMAL, Level.gameMode);
            Assert.Contains("[Attack]", Play.Do("look"));
            Play.Do("press Attack");
            Assert.Contains("[Play]", Play.Do("press Normal", "look"));

            // In attack games the altars bonus is for destroying the four dark altars.
            Play.Do("press Play", "wait 6", "press IntroContinue", "press DarkSageContinue");
            foreach (Tile t in TileLogic.instance.tiles.SelectMany(row => row).Where(t => t.type == TileType.DARK_ALTAR))
                t.TakeDamage(1000);
            // F1 ends the attack game in a win; the score uses the attack time limit instead.
            string shown = Play.Do("wait 0.5", "key F1", "wait 1", "look");
            score = config.baseScore + config.bonusPerSecond * (config.bonus_timeAttackNormal - Mathf.FloorToInt(Level.gameTime)) + config.bonusPerAltar * 4;
            Assert.True(SaveData.GetSettingsData().normalAttackBonus1);
            Assert.Equal(score, SaveData.GetSettingsData().normalAttackBestScore);
            Assert.Contains("Altars destroyed", shown);
        }

        [Fact]
        public void OnSteamAWinSetsTheModesAchievementsAndTheLeaderboardKeepsTheBestScore()
        {
            // Clears what earlier tests recorded, so only this test's wins appear.
            SteamUserStats.achievements.Clear();
            SteamUserStats.leaderboards.Clear();
            Play.Boot(developer: true, steam: true, platform: RuntimePlatform.WindowsPlayer);
            Play.Do("key F5");
            Play.StartGame("Defend", "Normal");
            Play.Do("press IntroContinue", "press PurifyContinue", "key F1", "wait 1");
            int best = SaveData.GetSettingsData().normalDefendBestScore;
            // Exactly these three achievements, in this order.
            Assert.Equal(new[] { "InvasionWarriorWin", "InvasionWarriorAltars", "InvasionWarriorTime" }, SteamUserStats.achievements);
            Assert.Equal(best, SteamUserStats.leaderboards["InvasionWarrior"]);
            Assert.Equal(true, Analytics.events.Last(e => e.name == "WinGame").data["FirstWin"]);

            Play.Do("press VictoryRetry", "wait 6", "press IntroContinue", "press PurifyContinue");
            // Sixty extra seconds lower this win's score, so the best score and the leaderboard
            // must keep the first.
            Level.gameTime += 60;
            Play.Do("key F1", "wait 1");
            Assert.Equal(2, SaveData.GetSettingsData().gamesWon);
            Assert.Equal(false, Analytics.events.Last(e => e.name == "WinGame").data["FirstWin"]);
            Assert.Equal(best, SaveData.GetSettingsData().normalDefendBestScore);
            Assert.Equal(best, SteamUserStats.leaderboards["InvasionWarrior"]);
        }

        [Fact]
        public void TheSteamOverlayPausesARunningGame()
        {
            Play.Boot(steam: true, platform: RuntimePlatform.WindowsPlayer);
            Play.StartGame();
            Play.Do("press IntroContinue", "wait 1");
            Assert.False(StateManager.instance.paused);

            // Shift+Tab is the Steam overlay shortcut.
            Play.Do("down LeftShift", "key Tab", "up LeftShift", "wait 0.5");

            Assert.True(StateManager.instance.paused);
            Assert.Contains("[Resume]", Play.Do("look"));
        }

        [Fact]
        public void OnMobileAWinReportsToTheSignedInPlatformWhoseAchievementsButtonShowsThem()
        {
            Play.Boot(developer: true, platform: RuntimePlatform.Android);
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            // Console output is captured, and the finally block restores it so a failed assertion
            // cannot leave later tests writing into this buffer.
            Console.SetOut(printed);
            try
            {
                Play.Do("key F5", "press Lang_en", "press Achievements");
                Play.Do("press NewGame", "press Defend", "press Normal", "press Play", "wait 6", "press IntroContinue", "press PurifyContinue", "key F1", "wait 1");
                // The value is percent complete.
                Assert.Equal(100.0, Social.achievements["ACHIEVEMENT_ID_INVASION_NORMAL_COMPLETE"]);
                Assert.Equal(SaveData.GetSettingsData().normalDefendBestScore, Social.scores["LEADERBOARD_ID_INVASION_NORMAL"]);
                Play.Do("press VictoryContinue", "wait 6", "press TypeBack", "press Achievements");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The achievements button is expected to print each achievement with its progress.
            Assert.Contains("ACHIEVEMENT_ID_INVASION_NORMAL_COMPLETE 100%", printed.ToString());
        }

        [Fact]
        public void TheDeveloperEndKeyRunsThePlannerThatBuildsForThePlayerInNormal()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame("Classic", "Normal");
            Play.Do("press IntroContinue", "wait 2");
            int built = Built();

            Play.Do("key End", "wait 10");
            int planned = Built();
            // The message shows both counts when the planner built nothing.
            Assert.True(planned > built, built + " -> " + planned);

            Play.Do("key End", "wait 10");
            // A second End stops the planner, so ten more seconds build nothing.
            Assert.Equal(planned, Built());

            // A game saved once a dark barracks has come is continued at the next start, where End
            // makes it build again.
            Assert.True(Play.Until(() => Level.darkBarracksSpawned > 0, 300));
            Play.Do("key P", "press SaveQuit");
            // Booting on the same data folder is what finds the saved game.
            Play.Boot(developer: true, data: Application.persistentDataPath);
            Play.Do("press Continue", "wait 1");
            built = Built();
            Play.Do("key End", "wait 10");
            Assert.True(Built() > built, built + " -> " + Built());

            // It plays a new game from the start building only where the player may, so it never
            // replaces a dark barracks, and the game ends in victory.
            Play.Do("key P", "press Restart", "press RestartConfirm", "wait 8", "press IntroContinue");
            // Runs until either end panel appears; the planner's game must end in victory.
            Assert.True(Play.Until(() => Canvas.victoryPanel.gameObject.activeSelf || Canvas.defeatPanel.gameObject.activeSelf, 1500));
            Assert.True(Canvas.victoryPanel.gameObject.activeSelf);
        }

        static int Built()
        {
            // Adds the roots, water and nutrients counters.
            return Level.constructed.roots + Level.constructed.water + Level.constructed.nutrients;
        }
    }
}
