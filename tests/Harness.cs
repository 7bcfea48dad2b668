using System.IO;
using System.Linq;
using Game;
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

        public static string Tap(Tile t)
        {
            return Do("tap " + t.posX + " " + t.posY);
        }

        /// <summary>Sets each available resource to that amount.</summary>
        public static void Give(int each)
        {
            MapResources available = ResourceLogic.instance.availableResources;
            available.seeds = available.water = available.nutrients = each;
        }

        /// <summary>The selectable empty tile touching the network nearest the sage.</summary>
        public static Tile EmptyNextToNetwork()
        {
            Tile sage = TileLogic.instance.sageTile;
            return TileLogic.instance.tiles.SelectMany(column => column).Where(t => t.type == TileType.EMPTY && t.gameObject.activeSelf && t.IsConnected(true) && t.CanSelect())
                .OrderBy(t => System.Math.Abs(t.posX - sage.posX) + System.Math.Abs(t.posY - sage.posY)).ThenBy(t => t.posX).ThenBy(t => t.posY).First();
        }

        /// <summary>Runs frames until the condition holds or the game time runs out; whether it held.</summary>
        public static bool Until(System.Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds; t += 1 / 30f)
            {
                if (condition())
                    return true;
                Do("wait 0.01");
            }
            return condition();
        }
    }
}
