// Stand-in for the Unity player's part: reset the world, register scenes and prefabs, run frames, set input, press IMGUI buttons.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<string> sceneNames = new List<string>();
        internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static bool QuitRequested { get { return Application.quitRequested; } }

        public static IList<string> Drawn { get { return GUI.drawn.AsReadOnly(); } }

        public static void Reset(string persistentDataPath)
        {
            World.Clear();
            Directory.CreateDirectory(persistentDataPath);
            Application.Reset(persistentDataPath);
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Screen.w = 1280;
            Screen.h = 720;
            // These identifiers are fixed, while Unity reads them from the device.
            SystemInfo.uniqueId = "host-device-0001";
            SystemInfo.model = "HostDevice";
            // The seed is fixed, so every reset repeats the same sequence, while Unity seeds
            // Random differently on each run.
            Random.rng = new System.Random(12345);
            scenes.Clear();
            sceneNames.Clear();
            prefabs.Clear();
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneNames.Contains(name))
            {
                sceneNames.Add(name);
            }
            scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcesPath, Object prefab)
        {
            prefabs[resourcesPath] = prefab;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                World.RunFrame();
            }
        }

        public static void SetMouse(Vector3 screenPos, bool button0Down)
        {
            Input.mouse = screenPos;
            if (button0Down && !Input.button0)
            {
                Input.downPending = true;
            }
            if (!button0Down && Input.button0)
            {
                Input.upPending = true;
            }
            Input.button0 = button0Down;
        }

        public static void SetTouches(params Vector2[] screenPositions)
        {
            Touch[] touches = new Touch[screenPositions.Length];
            for (int i = 0; i < touches.Length; i++)
            {
                touches[i].position = screenPositions[i];
            }
            Input.touches = touches;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && !Input.held.Contains(key))
            {
                Input.keysPending.Add(key);
            }
            if (down)
            {
                Input.held.Add(key);
            }
            else
            {
                Input.held.Remove(key);
            }
        }

        public static void SetScreen(int w, int h)
        {
            Screen.w = w;
            Screen.h = h;
        }

        public static void SetReachability(NetworkReachability r) { Application.reachability = r; }
        public static void SetSystemLanguage(SystemLanguage l) { Application.language = l; }
        public static void SetPlatform(RuntimePlatform p) { Application.runtimePlatform = p; }

        public static void SetDevice(string uniqueId, string model)
        {
            SystemInfo.uniqueId = uniqueId;
            SystemInfo.model = model;
        }

        public static bool PressButton(string text)
        {
            GUI.pressText = text;
            GUI.pressed = false;
            World.RunFrame();
            GUI.pressText = null;
            return GUI.pressed;
        }

        public static bool TypeInField(string label, string text)
        {
            GUI.typeLabel = label;
            GUI.typeText = text;
            GUI.typed = false;
            World.RunFrame();
            GUI.typeLabel = null;
            GUI.typeText = null;
            return GUI.typed;
        }
    }
}
