// Stand-in for Unity's Application, Screen, SystemInfo and Debug: values the host sets, LoadLevel, Quit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        internal static string pendingLoad;
        internal static bool quitRequested;
        internal static string dataPath = "";
        internal static NetworkReachability reachability;
        internal static SystemLanguage language;
        internal static RuntimePlatform runtimePlatform;
        internal static string levelName = "";
        internal static int levelIndex;

        public static int targetFrameRate = -1;

        public static string persistentDataPath { get { return dataPath; } }
        public static NetworkReachability internetReachability { get { return reachability; } }
        public static SystemLanguage systemLanguage { get { return language; } }
        public static RuntimePlatform platform { get { return runtimePlatform; } }
        public static string loadedLevelName { get { return levelName; } }
        public static int loadedLevel { get { return levelIndex; } }

        /// <summary>
        /// Outside a frame the level loads at once, inside this call. Inside a frame it waits in
        /// pendingLoad. Unity's LoadLevel never loads during the call and always waits for the next
        /// frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            pendingLoad = name;
            if (!World.inFrame)
            {
                PerformPendingLoad();
            }
        }

        /// <summary>
        /// Unity refuses an index outside the scene list and logs an error. Here that index becomes
        /// a load of the empty name, which still destroys the non-persistent root objects.
        /// </summary>
        public static void LoadLevel(int index)
        {
            LoadLevel(index >= 0 && index < Host.sceneNames.Count ? Host.sceneNames[index] : "");
        }

        /// <summary>
        /// This only sets a flag for the host to read, while Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void PerformPendingLoad()
        {
            if (pendingLoad == null)
            {
                return;
            }
            string name = pendingLoad;
            pendingLoad = null;
            foreach (GameObject go in World.objects.ToArray())
            {
                if (go.transform.parent == null && !go.persistent && !go.destroyed)
                {
                    World.DestroyNow(go);
                }
            }
            levelName = name;
            levelIndex = Host.sceneNames.IndexOf(name);
            List<GameObject> survivors = new List<GameObject>(World.objects);
            Action build;
            if (Host.scenes.TryGetValue(name, out build))
            {
                build();
            }
            foreach (GameObject go in survivors)
            {
                if (!go.destroyed)
                {
                    go.SendMessage("OnLevelWasLoaded", levelIndex, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        internal static void Reset(string path)
        {
            pendingLoad = null;
            quitRequested = false;
            dataPath = path;
            reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            language = SystemLanguage.English;
            runtimePlatform = RuntimePlatform.LinuxPlayer;
            levelName = "";
            levelIndex = 0;
            targetFrameRate = -1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed unless the host sets it, where Unity reports the real display.
        /// </summary>
        internal static int w = 1280;
        internal static int h = 720;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These device values are fixed strings, where Unity reports the running device.
        /// </summary>
        internal static string uniqueId = "host-device-0001";
        internal static string model = "HostDevice";

        public static string deviceUniqueIdentifier { get { return uniqueId; } }
        public static string deviceModel { get { return model; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
