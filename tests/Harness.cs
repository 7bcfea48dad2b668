using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Boots the Level scene as the start does, on a fresh data folder, and drives it with the
    /// start's own typed commands.
    /// </summary>
    static class Play
    {
        public static string Boot(bool developer = false, bool steam = false, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string data = null)
        {
            Engine.Reset();
            Engine.throwOnScriptError = true;
            UnityEngine.Random.InitState(7);
            Application.platform = platform;
            Application.persistentDataPath = data ?? NewFolder();
            Player.Scenes.Register(developer, steam);
            SceneManager.LoadScene("Level");
            return Do("wait 8");
        }

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("sage-test").FullName;
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public static string Do(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines)
                Player.Commands.Execute(line, output);
            return output.ToString();
        }

        /// <summary>From the first menu to a running game of that type and difficulty.</summary>
        public static string StartGame(string type = "Classic", string difficulty = "Easy")
        {
            return Do("press Lang_en", "press NewGame", "press " + type, "press " + difficulty, "press Play", "wait 6");
        }
    }
}
