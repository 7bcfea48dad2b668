/*
 * Sends gameplay analytics events through Unity Analytics, with one static method per event. Each
 * method reads the saved settings counters and builds a dictionary keyed by strings. The
 * dictionary always starts with the version string and ends with games started, won and lost. It
 * is passed to Analytics.CustomEvent under a fixed event name. Every method except StartGame reads
 * its match statistics from LevelLogic.instance at the moment of the call. Any exception inside a
 * method is caught and only its message is logged, so a failed event never reaches the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Game
{
    public class AnalyticsManager
    {
        /// <summary>
        /// Mutable static label sent as "Version" with every event; changing it at runtime affects
        /// all events sent afterwards.
        /// </summary>
        public static string version = "2.01";

        /// <summary>
        /// Takes the mode and first-game flag from the caller and reads no LevelLogic state, unlike
        /// every other event here.
        /// </summary>
        public static void StartGame(GameMode gameMode, bool firstGame)
        {
            try
            {
                // Read fresh on each call, so the counters sent are those stored at that moment.
                // Whether they include the current game depends on when the caller updates them.
                var settings = SaveData.GetSettingsData();

                var eventName = "StartGame";

                // The collection initializer calls Add for each pair. A repeated key would throw
                // ArgumentException, which the catch below swallows, and no event would be sent.
                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"GameMode", gameMode.ToString()},
                    {"FirstGame", firstGame},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                // The result returned by CustomEvent is ignored, so a rejected event is not
                // reported here.
                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                // Only the message is logged, without the stack trace, and the method then returns
                // normally.
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// If LevelLogic.instance is null, the first access throws NullReferenceException, the
        /// catch logs it, and no event is sent.
        /// </summary>
        public static void LostGame()
        {
            try
            {
                var settings = SaveData.GetSettingsData();

                var eventName = "LostGame";

                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"GameMode", LevelLogic.instance.gameMode.ToString()},
                    {"MaxSeeders", LevelLogic.instance.maxSeeders},
                    {"DarkBarracksSpawned", LevelLogic.instance.darkBarracksSpawned},
                    {"Time", LevelLogic.instance.gameTime},
                    {"WinFactor", LevelLogic.instance.GetWinFactor()},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Score and the first-win flag come from the caller. Every other value is read from
        /// LevelLogic.instance, including "TreesLost", which is taken from
        /// endStats.structuresLosts.
        /// </summary>
        public static void WinGame(int score, bool firstWin)
        {
            try
            {
                var settings = SaveData.GetSettingsData();

                var eventName = "WinGame";

                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"GameMode", LevelLogic.instance.gameMode.ToString()},
                    {"FirstWin", firstWin},
                    {"AltarsProtected", LevelLogic.instance.constructed.altars},
                    {"Time", LevelLogic.instance.gameTime},
                    {"TreesLost", LevelLogic.instance.endStats.structuresLosts},
                    {"Score", score},
                    {"WinFactor", LevelLogic.instance.GetWinFactor()},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Sends the same keys as SpawnDarkBarracks and ExitGame, differing only in the event name.
        /// </summary>
        public static void BuildSeeder()
        {
            try
            {
                var settings = SaveData.GetSettingsData();

                var eventName = "BuildSeeder";

                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"GameMode", LevelLogic.instance.gameMode.ToString()},
                    {"MaxSeeders", LevelLogic.instance.maxSeeders},
                    {"DarkBarracksSpawned", LevelLogic.instance.darkBarracksSpawned},
                    {"Time", LevelLogic.instance.gameTime},
                    {"AltarsProtected", LevelLogic.instance.constructed.altars},
                    {"WinFactor", LevelLogic.instance.GetWinFactor()},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// The darkBarracksSpawned value sent is whatever LevelLogic holds at the call, so whether
        /// it already counts this spawn depends on call order.
        /// </summary>
        public static void SpawnDarkBarracks()
        {
            try
            {
                var settings = SaveData.GetSettingsData();

                var eventName = "SpawnDarkBarracks";

                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"GameMode", LevelLogic.instance.gameMode.ToString()},
                    {"MaxSeeders", LevelLogic.instance.maxSeeders},
                    {"DarkBarracksSpawned", LevelLogic.instance.darkBarracksSpawned},
                    {"Time", LevelLogic.instance.gameTime},
                    {"AltarsProtected", LevelLogic.instance.constructed.altars},
                    {"WinFactor", LevelLogic.instance.GetWinFactor()},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// "NewGameMode" is the mode LevelLogic holds now and "OldGameMode" is the argument. The
        /// two differ only if the caller has already switched LevelLogic.instance.gameMode, and the
        /// remaining statistics come from the state at that point.
        /// </summary>
        public static void RestartGame(GameMode oldGameMode)
        {
            try
            {
                var settings = SaveData.GetSettingsData();

                var eventName = "RestartGame";

                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"NewGameMode", LevelLogic.instance.gameMode.ToString()},
                    {"OldGameMode", oldGameMode.ToString()},
                    {"MaxSeeders", LevelLogic.instance.maxSeeders},
                    {"DarkBarracksSpawned", LevelLogic.instance.darkBarracksSpawned},
                    {"Time", LevelLogic.instance.gameTime},
                    {"AltarsProtected", LevelLogic.instance.constructed.altars},
                    {"WinFactor", LevelLogic.instance.GetWinFactor()},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Reports the current mode and statistics; like the other level events, it sends nothing
        /// if LevelLogic.instance is unavailable.
        /// </summary>
        public static void ExitGame()
        {
            try
            {
                var settings = SaveData.GetSettingsData();

                var eventName = "ExitGame";

                var param = new Dictionary<string, object>
                {
                    {"Version", version},
                    {"GameMode", LevelLogic.instance.gameMode.ToString()},
                    {"MaxSeeders", LevelLogic.instance.maxSeeders},
                    {"DarkBarracksSpawned", LevelLogic.instance.darkBarracksSpawned},
                    {"Time", LevelLogic.instance.gameTime},
                    {"AltarsProtected", LevelLogic.instance.constructed.altars},
                    {"WinFactor", LevelLogic.instance.GetWinFactor()},
                    {"GamesStarted", settings.gamesStarted},
                    {"GamesWon", settings.gamesWon},
                    {"GamesLost", settings.gamesLost},
                };

                Analytics.CustomEvent(eventName, param);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }    
}
