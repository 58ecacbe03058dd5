// A plain stand-in for the Unity 4 engine, with no renderer, sound or physics engine:
// input, time, screen, random numbers, the application, saved preferences, layers, sounds that
// only keep their state, and an Android bridge that prints each call (no ad service is rebuilt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Input is fed by the host and its pressed keys are cleared by EndFrame; Random, PlayerPrefs
    /// and LayerMask keep process-wide state, with PlayerPrefs and the layer table read from disk
    /// once on first use and every SetString rewriting the whole file.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The host feeds input through SetTouches, SetAxis and PressKey; a pressed key lasts one frame.
    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Mouse buttons always read as up here, unlike Unity, which reports the real mouse.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }

        public static void SetTouches(params Touch[] t) { touches = t; }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void PressKey(KeyCode key) { down.Add(key); }
        internal static void EndFrame() { down.Clear(); }
        internal static void Clear()
        {
            touches = new Touch[0];
            axes.Clear();
            down.Clear();
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static bool showCursor = true;
    }

    // Setting seed restarts the sequence: the same seed gives the same numbers.
    public static class Random
    {
        static int current;
        static System.Random generator = new System.Random(0);

        public static int seed
        {
            get { return current; }
            set { current = value; generator = new System.Random(value); }
        }
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned, unlike Unity, whose float
        /// Range can return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)generator.NextDouble(); }
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool QuitRequested;
        public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } }
        public static void Quit() { QuitRequested = true; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    // Kept in a plain text file, a key and its value a line: UNITY_PLAYERPREFS names it, else
    // Library/PlayerPrefs.txt under the working directory.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> Values;

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "Library", "PlayerPrefs.txt") : p;
            }
        }

        static Dictionary<string, string> Load()
        {
            if (Values == null)
            {
                Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) Values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
            return Values;
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }
        public static string GetString(string key)
        {
            string v;
            return Load().TryGetValue(key, out v) ? v : string.Empty;
        }
        public static void SetString(string key, string value)
        {
            Load()[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "\t" + kv.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public struct LayerMask
    {
        internal static Dictionary<string, int> Layers;
        public int value;

        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        // Read from ProjectSettings/TagManager.asset; an unknown name gives -1.
        public static int NameToLayer(string layerName)
        {
            if (Layers == null)
            {
                Layers = new Dictionary<string, int>();
                string file = Path.Combine(Directory.GetCurrentDirectory(), "ProjectSettings", "TagManager.asset");
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        Match m = Regex.Match(line, @"^\s*(?:Builtin|User) Layer (\d+):\s*(.+?)\s*$");
                        if (m.Success) Layers[m.Groups[2].Value] = int.Parse(m.Groups[1].Value);
                    }
                }
            }
            int layer;
            return Layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public class AudioClip : Object { }
    public class AudioListener : Behaviour { }

    // Keeps its clip and whether it plays; no sound is made.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Pause or Stop, unlike Unity, where it turns false once a clip
        /// that does not loop has finished.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    // Stands in for the Android bridge: prints each call it is given.
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Console.WriteLine("Android new " + className + "(" + Args(args) + ")");
        }
        internal AndroidJavaObject(string className, bool quiet) { this.className = className; }
        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("Android " + className + "." + methodName + "(" + Args(args) + ")");
        }
        /// <summary>
        /// Gives a new object named after the field, so T must be AndroidJavaObject or object;
        /// Unity instead reads the Java field's value as T.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine("Android " + className + "." + fieldName);
            return (T)(object)new AndroidJavaObject(className + "." + fieldName, true);
        }
        static string Args(object[] args)
        {
            return string.Join(", ", Array.ConvertAll(args, a => a is AndroidJavaObject ? ((AndroidJavaObject)a).className : Convert.ToString(a)));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
            Console.WriteLine("Android class " + className);
        }
    }
}
