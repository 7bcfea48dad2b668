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
            Play.Do("wait 10");
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.Contains("[Lang_en]", Play.Do("look"));

            string shown = Play.StartGame() + Play.Do("look");

            Assert.True(LevelLogic.instance.gameStarted);
            Assert.Contains("[IntroContinue]", shown);
            Assert.Contains("Grow roots from the sage", shown);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Level.dat")));
        }
    }
}
