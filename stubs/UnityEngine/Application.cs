// Stand-in for the engine's Application: scene loading through builders the host registers (scene files are not
// written), and the player's settings, which the host may set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly List<(string name, Action build)> levels = new List<(string, Action)>();
        static string dataPath = Path.Combine(Path.GetTempPath(), "engine-stand-in");

        // Host: adds a scene; its index is the registration order, like the build settings' scene list.
        public static void RegisterLevel(string name, Action build)
        {
            levels.Add((name, build));
        }

        public static int loadedLevel { get; internal set; }

        public static string loadedLevelName
        {
            get { return loadedLevel < levels.Count ? levels[loadedLevel].name : ""; }
        }

        // Destroys every root object not kept by DontDestroyOnLoad, then builds the scene: at the end of the frame
        // when called in one, at once otherwise.
        public static void LoadLevel(int index)
        {
            Load(index, false);
        }

        public static void LoadLevel(string name)
        {
            Load(levels.FindIndex(l => l.name == name), false);
        }

        // Builds the scene beside what is there.
        public static void LoadLevelAdditive(string name)
        {
            Load(levels.FindIndex(l => l.name == name), true);
        }

        static void Load(int index, bool additive)
        {
            if (index < 0 || index >= levels.Count)
                Debug.LogError("Level couldn't be loaded because it has not been added to the build settings.");
            else
                EngineLoop.Load(index, additive);
        }

        internal static Action Builder(int index)
        {
            return levels[index].build;
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version { get; set; } = "1.0";

        public static string cloudProjectId { get; set; } = "";

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        // A folder the host may set; it exists once read.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        // Host: whether the game has asked to quit.
        public static bool QuitRequested { get; private set; }

        public static void Quit()
        {
            QuitRequested = true;
        }

        internal static void Reset()
        {
            loadedLevel = 0;
            platform = RuntimePlatform.WindowsPlayer;
            QuitRequested = false;
        }
    }
}
