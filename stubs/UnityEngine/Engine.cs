// Stand-in for Unity's engine services (UnityEngine is a whole engine and is not rebuilt here): time in
// fixed 1/30 s frames, input set by the host for one frame, the console log, scene loading by name,
// TextAssets read from Resources, and PlayerPrefs kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float FRAME = 1f / 30f;
        public static float timeScale = 1;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// deltaTime is always one 1/30 s frame times timeScale, whatever targetFrameRate says;
        /// Unity measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return FRAME * timeScale; } }
        public static float unscaledDeltaTime { get { return FRAME; } }
        internal static void Advance() { time += deltaTime; frameCount++; }
        internal static void Restart() { time = 0; frameCount = 0; timeScale = 1; }
    }

    public enum KeyCode { None, UpArrow, DownArrow, RightArrow, LeftArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal class State
        {
            public List<KeyCode> keys = new List<KeyCode>();
            public bool mouseDown;
            public Vector3 mouse;
            public Touch[] touches = new Touch[0];
        }
        internal static State current = new State(), next = new State();
        static Vector3 lastMouse;

        public static bool GetKeyDown(KeyCode key) { return current.keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && current.mouseDown; }
        /// <summary>
        /// In this stub mousePosition only changes on a frame with the button down and otherwise
        /// keeps the last pressed point; Unity tracks the pointer every frame.
        /// </summary>
        public static Vector3 mousePosition { get { if (current.mouseDown) lastMouse = current.mouse; return lastMouse; } }
        public static int touchCount { get { return current.touches.Length; } }
        public static Touch[] touches { get { return (Touch[])current.touches.Clone(); } }
        public static Touch GetTouch(int index) { return current.touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1136×640 in this stub; Unity reports the actual window size.
        /// </summary>
        public static int width { get { return 1136; } }
        public static int height { get { return 640; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string loadedLevelName { get; internal set; }
        public static string dataPath { get { return StandIn.DataPath; } }
        public static string persistentDataPath { get { return StandIn.PersistentDataPath; } }
        public static void LoadLevel(string name) { StandIn.RequestLoad(name, false); }
        public static void LoadLevelAdditive(string name) { StandIn.RequestLoad(name, true); }
        /// <summary>
        /// In this stub OpenURL only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from &lt;dataPath&gt;/Resources/&lt;path&gt;.txt, whatever its encoding, or null.</summary>
        public static Object Load(string path)
        {
            // Only .txt files load in this stub, and only as a TextAsset; Unity's Resources.Load
            // also returns other asset types.
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            if (!File.Exists(file)) return null;
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Values
        {
            get {
                if (values == null)
                    values = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, string>();
                return values;
            }
        }
        internal static void Forget() { values = null; }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
        }
    }
}
