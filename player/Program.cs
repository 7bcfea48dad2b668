using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>
    /// The start: sets what a device would (data folder, platform), registers the scenes, loads
    /// Splash and runs the typed commands from standard input until it ends or the game quits.
    /// Options: --data DIR, --platform NAME, --developer, --steam.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sage-game");
            bool developer = false;
            bool steam = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    dataPath = args[++i];
                else if (args[i] == "--platform" && i + 1 < args.Length)
                    Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true);
                else if (args[i] == "--developer")
                    developer = true;
                else if (args[i] == "--steam")
                    steam = true;
                else
                {
                    Console.Error.WriteLine("usage: player [--data DIR] [--platform NAME] [--developer] [--steam] < commands");
                    return 2;
                }
            }
            Application.persistentDataPath = Path.GetFullPath(dataPath);

            Scenes.Register(developer, steam);
            SceneManager.LoadScene("Splash");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Commands.Execute(line, Console.Out))
                    break;
            }
            // The end of input closes the game, which writes the player prefs as a quit does.
            PlayerPrefs.Save();
            return 0;
        }
    }
}
