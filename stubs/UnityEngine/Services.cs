// Stand-in for the Unity engine's services: Time, Input and KeyCode, Application, Debug, PlayerPrefs (kept in a
// file), Resources (read from Resources/ beside the assemblies), TextAsset, Camera and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;

        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>Start program: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) { pressed.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        internal static void EndFrame() { pressed.Clear(); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, where platform is read-only and names the machine the game runs on, this
        /// reads Android unless set.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>Start program: set once the game asked to quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit()
        {
            Console.WriteLine("[app] quit");
            Engine.SendToAll("OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>
        /// The URL is only printed and never opened, unlike Unity, which hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[app] open URL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message)
        {
            Engine.ErrorCount++;
            Console.WriteLine("[error] " + message);
        }
        public static void LogException(Exception exception)
        {
            Engine.ErrorCount++;
            Console.WriteLine("[exception] " + exception);
        }
    }

    /// <summary>Kept in the file named by PLAYERPREFS_FILE (else playerprefs.txt in the working folder), one
    /// "key TAB type TAB value" line each, so values carry over between runs like on a phone.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedPath;

        private static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt") : p;
            }
        }

        private static Dictionary<string, string> Data
        {
            get
            {
                string path = FilePath;
                if (null != values && path == loadedPath) return values;
                values = new Dictionary<string, string>();
                loadedPath = path;
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                    }
                }
                return values;
            }
        }

        private static string Get(string key, char type)
        {
            string v;
            return Data.TryGetValue(key, out v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
        }

        private static void Set(string key, char type, string value)
        {
            Data[key] = type + "\t" + value;
            // Every change is written to the file at once, where Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return null == v ? defaultValue : int.Parse(v);
        }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return null == v ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, 's', value); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Data) sb.Append(kv.Key).Append('\t').Append(kv.Value.Replace("\n", "\\n")).Append('\n');
            File.WriteAllText(loadedPath, sb.ToString());
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Reads Resources/path.* beside the assemblies; art and sound are blank placeholders.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Path.GetFileName(path);
            // A Sprite or AudioClip comes back for any path, even with no file behind it, where
            // Unity's Resources.Load gives null for a path that holds nothing.
            if (systemTypeInstance == typeof(Sprite)) return new Sprite { name = name };
            if (systemTypeInstance == typeof(AudioClip)) return new AudioClip { name = name };
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == name) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            return null;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindLive(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        /// <summary>A fixed top-down projection: 20 pixels a unit around the camera, on a 1280x720 screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) * 20f + 640f, (position.z - c.z) * 20f + 360f, c.y - position.y);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string active = "";

        /// <summary>Start program: the builder that makes the named scene's objects.</summary>
        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

        /// <summary>Loads at the end of the frame; an unknown name logs an error and changes nothing.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.RequestScene(sceneName);
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        internal static void Activate(string sceneName)
        {
            active = sceneName;
            Console.WriteLine("[scene] " + sceneName);
            Engine.Build(builders[sceneName]);
        }
    }
}
