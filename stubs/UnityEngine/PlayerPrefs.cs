// Stand-in for UnityEngine.PlayerPrefs: string keys kept in "PlayerPrefs.json" under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedPath;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // Loads lazily, and again whenever persistentDataPath has changed since the last load.
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null || loadedPath != Application.persistentDataPath)
                {
                    loadedPath = Application.persistentDataPath;
                    prefs = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteAll() { Prefs.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }
}
