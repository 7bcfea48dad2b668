// Stands in for UnityEngine.SceneManagement: scenes are builders registered by the host, loaded by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene = "";

        // Host only: the code that builds the scene's objects.
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Destroys the old scene's objects (not DontDestroyOnLoad ones), then runs the builder: at once from the host, at the end of the frame from a script.
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }
    }
}
