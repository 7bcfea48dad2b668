/*
 * Runs the real startup from the Splash scene instead of Play.Boot, using a fresh data folder and
 * making script errors throw. It checks that Level becomes active and shows the language menu,
 * that a Classic Easy game shows the first tutorial text and writes Level.dat, and that the map
 * printed by look matches tap's coordinates.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsLevelAndAClassicEasyGameShowsTheFirstTutorialText()
        {
            Engine.Reset();
            Engine.throwOnScriptError = true;
            Application.persistentDataPath = Play.NewFolder();
            Player.Scenes.Register(false, false);
            SceneManager.LoadScene("Splash");
            // Ten seconds of waiting is enough for Splash to hand over to the Level scene.
            Play.Do("wait 10");
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.Contains("[Lang_en]", Play.Do("look"));

            string shown = Play.StartGame() + Play.Do("look");

            Assert.True(LevelLogic.instance.gameStarted);
            Assert.Contains("[IntroContinue]", shown);
            Assert.Contains("Grow roots from the sage", shown);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Level.dat")));

            // The map in tap's coordinates: the sage, and the tile the tutorial's arrow marks.
            string[] lines = Play.Do("press IntroContinue", "look").Split('\n');
            Tile sage = TileLogic.instance.sageTile, marked = TileLogic.instance.tutorialRoot;
            // Each map row starts with its y padded to two characters and a space, so column 3 + x
            // holds tile x. In that grid @ marks the sage and * the tutorial root.
            Assert.Equal('@', Array.Find(lines, l => l.StartsWith(sage.posY.ToString().PadLeft(2) + " "))[3 + sage.posX]);
            Assert.Equal('*', Array.Find(lines, l => l.StartsWith(marked.posY.ToString().PadLeft(2) + " "))[3 + marked.posX]);
        }
    }
}
