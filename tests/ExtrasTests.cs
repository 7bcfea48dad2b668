/*
 * End-to-end checks of extra features: switching the menu language, the loading panel and opening
 * camera, iPhone leaderboards and achievements, the menu after a victory, and developer keys. Each
 * test boots a fresh game with Play.Boot, sends press, key, wait and look commands through
 * Play.Do, and then inspects singletons such as UILogic.instance, TileLogic.instance and the saved
 * settings. Printed captures console output for commands whose result is printed rather than
 * returned.
 */
using System;
using System.IO;
using UnityEngine;
using Base;
using Game;
using Xunit;

namespace Tests
{
    public class ExtrasTests
    {
        /// <summary>
        /// Calls SaveData.GetSettingsData on every access, so each assertion reads what SaveData
        /// returns after the commands just run.
        /// </summary>
        static SettingsData Settings => SaveData.GetSettingsData();

        static Camera Cam => Camera.main;

        /// <summary>
        /// Swaps Console.Out for a StringWriter while the commands run and returns what was
        /// written. The finally block puts the previous writer back even if a command throws, so
        /// later tests still print to the real console.
        /// </summary>
        static string Printed(params string[] commands)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Play.Do(commands);
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void EachLanguageTranslatesTheMenusAndIsSaved()
        {
            Play.Boot();
            // Starts from English so the first pass switches away from a known language, and
            // English comes last so the settings end up in English again.
            Play.Do("press Lang_en");
            var languages = new (string code, TextLanguage language, string sound, string newGame)[]
            {
                ("ch", TextLanguage.CH, "声音开", "新游戏"), ("ja", TextLanguage.JA, "サウンド オン", "ニューゲーム"),
                ("ru", TextLanguage.RU, "ЗВУК ВКЛ.", "Новая игра"), ("es", TextLanguage.ES, "SONIDO ACTIVADO", "Nueva partida"),
                ("en", TextLanguage.EN, "SOUND ON", "New game"),
            };
            // For each language, the settings screen must show that language's sound label and the
            // saved setting must match. After going back, the main menu must show the language's
            // new-game label.
            foreach (var (code, language, sound, newGame) in languages)
            {
                Assert.Contains(sound, Play.Do("press Settings", "press Language", "press Lang_" + code, "look"));
                Assert.Equal(language, Settings.language);
                Assert.Contains(newGame, Play.Do("press SettingsBack", "look"));
            }
        }

        [Fact]
        public void TheLoadingPanelGoesOnceTheMapShowsAndAGameStartZoomsToTheGrownSage()
        {
            Play.Boot();
            // Right after boot the loading panel is already inactive, and its text is missing from
            // the look output.
            Assert.False(UILogic.instance.canvas.loadingPanel.gameObject.activeSelf);
            Assert.DoesNotContain("Loading", Play.Do("look"));
            // The tile is captured before the game starts, so the asserts below compare the camera
            // with this same tile object.
            Tile sage = TileLogic.instance.sageTile;

            Play.StartGame();

            LevelCameraLogic camera = UILogic.instance.cameraLogic;
            // An orthographic size at zoomMin means fully zoomed in, with the camera centred on
            // the sage to two decimals.
            Assert.Equal(camera.zoomMin, Cam.orthographicSize, 3);
            Assert.Equal(sage.GetPos().x, Cam.transform.position.x, 2);
            Assert.Equal(sage.GetPos().y, Cam.transform.position.y, 2);
            Assert.Equal(TileType.SAGE, sage.type);
        }

        [Fact]
        public void OnIPhoneTheLeaderboardButtonSignsInAndAWinReportsToGameCenter()
        {
            Play.Boot(developer: true, platform: RuntimePlatform.IPhonePlayer);
            Assert.Contains("Leaderboards:", Printed("key F5", "press Lang_en", "press Leaderboard"));
            Assert.True(Social.localUser.authenticated);

            Play.Do("press NewGame", "press Defend", "press Normal", "press Play", "wait 6", "press IntroContinue", "press PurifyContinue", "key F1", "wait 1");

            // The best score saved in settings must equal the score sent to the leaderboard and
            // must appear in the listing printed afterwards.
            int best = Settings.normalDefendBestScore;
            Assert.Equal(100.0, Social.achievements["Invasion_WarriorWin"]);
            Assert.Equal(100.0, Social.achievements["Invasion_WarriorTime"]);
            Assert.Equal(best, Social.scores["Invasion_Warrior"]);
            Assert.Contains("Invasion_Warrior " + best, Printed("press VictoryContinue", "wait 6", "press TypeBack", "press Leaderboard"));

            // A Classic Normal win reports to its own leaderboard entry, using the normal best
            // score rather than the Defend one.
            Play.Do("press NewGame", "press Classic", "press Normal", "press Play", "wait 6", "press IntroContinue", "key F1", "wait 1");
            Assert.Equal(Settings.normalBestScore, Social.scores["Warrior_LB"]);
        }

        [Fact]
        public void AfterAVictoryTheMenuShowsTheModesCompletionAndMedals()
        {
            Play.Boot(developer: true);
            MainMenuPanelLogic menu = UILogic.instance.canvas.mainMenuPanel;
            Play.Do("key F5");
            Play.StartGame("Defend", "Normal");
            Play.Do("press IntroContinue", "press PurifyContinue", "key F1", "wait 1");

            string shown = Play.Do("press VictoryContinue", "wait 6", "look");

            // After the victory the menu shows the completion percentages (33% and 50% here),
            // keeps the defense medal hidden and shows attack unlocked.
            Assert.Contains("33%", shown);
            Assert.Contains("50%", shown);
            Assert.False(menu.medalTypeDefense.activeSelf);
            Assert.False(menu.lockTypeAttack.activeSelf);
            Play.Do("press Defend", "wait 3");
            // In the Defend list, Normal shows its completion and both bonus marks at full alpha,
            // while Hard shows its completed mark dimmed to 0.3.
            Assert.Equal(1f, menu.normalCompleted.GetColorAlpha());
            Assert.Equal(1f, menu.normalBonus1.GetColorAlpha());
            Assert.Equal(1f, menu.normalBonus2.GetColorAlpha());
            Assert.True(menu.hardCompleted.activeSelf);
            Assert.Equal(0.3f, menu.hardCompleted.GetColorAlpha());
        }

        [Fact]
        public void DeveloperSpaceGrowsTheSageAndHeldKeypadKeysLowerAndRaiseTheTimeScale()
        {
            Play.Boot(developer: true);
            Tile sage = TileLogic.instance.sageTile;
            AudioSource ui = UILogic.instance.GetComponent<AudioSource>();
            // In developer mode the sage tile starts ungrown. Space grows it, and the UI
            // AudioSource last played the build sound.
            Assert.NotEqual(TileType.SAGE, sage.type);

            Play.Do("key Space");

            Assert.Equal(TileType.SAGE, sage.type);
            Assert.Same(UILogic.instance.buildSound, ui.lastPlayed);
            Play.Do("key F5");
            Play.StartGame("Classic", "Normal");
            // The time-scale checks use ranges because a held key changes the scale gradually, so
            // the result depends on how long the key stayed down.
            Play.Do("press IntroContinue", "key Keypad5", "down KeypadMultiply", "wait 1", "up KeypadMultiply");
            Assert.InRange(Time.timeScale, 5.3f, 5.7f);
            Play.Do("down KeypadDivide", "wait 4", "up KeypadDivide");
            Assert.InRange(Time.timeScale, 3f, 5f);
            // After Keypad2, a ten-second hold of KeypadDivide leaves the scale at exactly 1, so
            // lowering stops there.
            Play.Do("key Keypad2", "down KeypadDivide", "wait 10", "up KeypadDivide", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
