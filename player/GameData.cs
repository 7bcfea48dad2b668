/*
 * Reads from one data folder the configs, texts and map images that the Level scene's assets would
 * otherwise hold. Load is the only entry point. It fills fresh ScriptableObject configs through
 * LoadConfig and the Texts and Labels tables through LoadTexts, then turns every PNG in the maps
 * subfolder into a texture keyed by its file name. Nothing is cached or caught, so each call
 * builds new objects, and a missing file or folder makes Load throw.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Game;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The data the Level scene's assets would hold, read from the data folder: the configs and
    /// texts as JSON, the map templates as PNG.
    /// </summary>
    public class GameData
    {
        public ConfigLevel level;
        public ConfigUI ui;
        public ConfigColors[] colors;
        /// <summary>Key: the TextLogic field name.</summary>
        public Dictionary<string, TextTranslation> texts;
        /// <summary>Key: the English caption the CanvasBuilder writes.</summary>
        public Dictionary<string, TextTranslation> labels;
        /// <summary>Key: the MapGenerator field name.</summary>
        public Dictionary<string, Texture2D> maps;

        public static GameData Load(string dataDir)
        {
            GameData data = new GameData();
            data.level = LoadConfig<ConfigLevel>(Path.Combine(dataDir, "ConfigLevel.json"));
            data.ui = LoadConfig<ConfigUI>(Path.Combine(dataDir, "ConfigUI.json"));
            // There are always four palettes, read from ConfigColors1.json through
            // ConfigColors4.json, and a missing one makes Load throw.
            data.colors = new ConfigColors[4];
            for (int i = 0; i < 4; i++)
            {
                data.colors[i] = LoadConfig<ConfigColors>(Path.Combine(dataDir, "ConfigColors" + (i + 1) + ".json"));
            }

            data.texts = LoadTexts(Path.Combine(dataDir, "Texts.json"));
            data.labels = LoadTexts(Path.Combine(dataDir, "Labels.json"));

            data.maps = new Dictionary<string, Texture2D>();
            foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "maps"), "*.png"))
            {
                // The 2x2 size is only a starting value, since LoadImage replaces it with the
                // PNG's own width and height.
                Texture2D map = new Texture2D(2, 2);
                map.LoadImage(File.ReadAllBytes(file));
                data.maps[Path.GetFileNameWithoutExtension(file)] = map;
            }
            return data;
        }

        private static Dictionary<string, TextTranslation> LoadTexts(string path)
        {
            Dictionary<string, TextTranslation> texts = new Dictionary<string, TextTranslation>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                {
                    TextTranslation text = ScriptableObject.CreateInstance<TextTranslation>();
                    // GetRawText returns the entry's JSON as a string, so the object is filled
                    // before the using block disposes the document. Fields that the entry lacks
                    // keep their default values.
                    JsonUtility.FromJsonOverwrite(entry.Value.GetRawText(), text);
                    texts[entry.Name] = text;
                }
            }
            return texts;
        }

        private static T LoadConfig<T>(string path) where T : ScriptableObject
        {
            // JsonUtility can fill a ScriptableObject only through FromJsonOverwrite, so the
            // instance must be created first.
            T config = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), config);
            return config;
        }
    }
}
