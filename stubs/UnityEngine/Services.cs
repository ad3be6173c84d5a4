// Stand-in for UnityEngine (Unity's engine API): Time, Input, KeyCode, Application, PlayerPrefs, Debug, Screen, AndroidJavaClass/Object (the device). Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float delta, unscaledDelta;
        internal static bool inFixedStep;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            delta = dt * timeScale;
            time += delta;
            unscaledTime += dt;
        }
        internal static void ResetClock()
        {
            delta = unscaledDelta = 0f; time = unscaledTime = 0f; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }

    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    // The host sets the state (SetMouseButton, SetKey, mousePosition); Down/Up hold for the one frame after a change.
    public static class Input
    {
        class KeyState { public bool held, pendingDown, pendingUp, down, up; }
        static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
        static KeyState Get(KeyCode k) { if (!keys.TryGetValue(k, out KeyState s)) keys[k] = s = new KeyState(); return s; }

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetKey(KeyCode key, bool down)
        {
            KeyState s = Get(key);
            if (s.held == down) return;
            s.held = down;
            if (down) s.pendingDown = true; else s.pendingUp = true;
        }

        internal static void BeginFrame()
        {
            foreach (KeyState s in keys.Values)
            {
                s.down = s.pendingDown; s.up = s.pendingUp;
                s.pendingDown = s.pendingUp = false;
            }
        }
        internal static void ResetState() { keys.Clear(); mousePosition = Vector3.zero; }

        public static bool GetMouseButton(int button) { return Get(KeyCode.Mouse0 + button).held; }
        public static bool GetMouseButtonDown(int button) { return Get(KeyCode.Mouse0 + button).down; }
        public static bool GetMouseButtonUp(int button) { return Get(KeyCode.Mouse0 + button).up; }
        public static bool GetKeyDown(KeyCode key) { return Get(key).down; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string persistentPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        static string cachePath = Path.Combine(Path.GetTempPath(), "unity-standin", "cache");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistentPath); return persistentPath; }
            set { if (persistentPath != value) { persistentPath = value; PlayerPrefs.Unload(); } }
        }
        public static string temporaryCachePath { get { Directory.CreateDirectory(cachePath); return cachePath; } set { cachePath = value; } }
        /// <summary>
        /// This is fixed at false, as in a built player; Unity gives true when the game runs inside
        /// the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// The URL is only printed here; Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Print("OpenURL: " + url); }

        public static void Quit()
        {
            if (EngineHost.quitRequested) return;
            EngineHost.quitRequested = true;
            EngineHost.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The callback runs at once, before this returns, with a fixed identifier, tracking on and
        /// an empty error; Unity answers asynchronously.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod?.Invoke("00000000-0000-0000-0000-000000000001", true, "");
            return true;
        }
    }

    // Kept in memory; loaded from persistentDataPath/playerprefs.json at first use, written by Save() and on quit.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (store != null) return store;
                store = new Store();
                try { if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store(); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return store;
            }
        }
        internal static void Unload() { store = null; }

        public static void Save()
        {
            if (store == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void DeleteKey(string key) { Remove(key); }
        public static void DeleteAll() { store = new Store(); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    // Log prints the message as is; warnings, errors and exceptions get a "Warning: "/"Error: "/"Exception: " prefix.
    public static class Debug
    {
        static readonly Logger theLogger = new Logger();
        public static bool isDebugBuild = true;
        public static ILogger logger { get { return theLogger; } }
        internal static void ResetState() { isDebugBuild = true; theLogger.logEnabled = true; }

        static void Write(string prefix, object message)
        {
            if (!theLogger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            EngineHost.Print(prefix + text);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        /// <summary>
        /// The body is empty; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values of 1080 by 1920; Unity reports the current screen or window size
        /// in pixels.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    // The Android device: every constructor and Call is recorded in `calls` and printed as "[device] ...".
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> calls = new List<string>();
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (!(this is AndroidJavaClass)) Record("new " + className + "(" + Args(args) + ")");
        }
        AndroidJavaObject(string className, bool returned) { this.className = className; }

        static void Record(string line) { calls.Add(line); EngineHost.Print("[device] " + line); }
        static string Args(object[] args)
        {
            return args == null ? "" : string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a == null ? "null" : a.ToString()));
        }
        static T Result<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name, true);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(name);
            if (typeof(T) == typeof(string)) return (T)(object)name;
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Record(className + "." + methodName + "(" + Args(args) + ")"); }
        /// <summary>
        /// No Java code runs here. A string result is always null. Other results are an
        /// AndroidJavaObject or AndroidJavaClass named after the method, or the type's default.
        /// Unity returns what the Java method returns.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return typeof(T) == typeof(string) ? default(T) : Result<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Record(className + "." + methodName + "(" + Args(args) + ")"); }
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return typeof(T) == typeof(string) ? default(T) : Result<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName); }
        /// <summary>
        /// The body is empty; Unity's Dispose releases the underlying Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
