using UnityEngine;
using UnityEngine.SceneManagement;
using Game;

namespace Player
{
    /// <summary>
    /// Registers the game's two scenes: "Splash", which loads "Level" through the StateManager, and
    /// "Level", built in code by LevelScene.
    /// </summary>
    public static class Scenes
    {
        public static void Register(bool developer, bool steam)
        {
            Commands.hovered = null;
            SceneManager.RegisterScene("Splash", BuildSplash);
            SceneManager.RegisterScene("Level", () => LevelScene.Build(developer, steam));
        }

        static void BuildSplash()
        {
            new GameObject("Splash").AddComponent<SplashLogic>();
        }
    }
}
