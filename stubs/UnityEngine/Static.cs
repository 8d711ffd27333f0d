// Stand-in for the Unity engine: Time, Application, PlayerPrefs, Resources, Debug, Screen, Input and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    // Simulated time: EngineHost.Frame advances it; nothing reads the wall clock.
    public static class Time {
        internal static double s_Time, s_Unscaled;
        internal static float s_Delta, s_UnscaledDelta;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static float fixedTime => (float)s_Time;
        public static float timeSinceLevelLoad => (float)s_Time;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float smoothDeltaTime => s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float timeScale {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void BeginFrame(float dt) {
            s_UnscaledDelta = dt;
            s_Delta = dt * s_TimeScale;
            s_Time += s_Delta;
            s_Unscaled += dt;
            frameCount++;
        }

        internal static void Reset() {
            s_Time = s_Unscaled = 0;
            s_Delta = s_UnscaledDelta = 0f;
            s_InFixed = false;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static string productName => "Game";
        public static string identifier => "com.example.game";
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        // Stand-in only: set by Quit().
        public static bool QuitRequested { get; private set; }

        static string s_Created;

        // The data folder: env GAME_DATA_DIR, else ./data; created on demand.
        public static string persistentDataPath {
            get {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = "data";
                dir = Path.GetFullPath(dir).TrimEnd('/', '\\');
                if (dir != s_Created || !Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                    s_Created = dir;
                }
                return dir;
            }
        }
        public static string dataPath => persistentDataPath;
        public static string temporaryCachePath => persistentDataPath;
        public static string streamingAssetsPath => persistentDataPath;

        public static void Quit() {
            Debug.Log("Application.Quit");
            QuitRequested = true;
            PlayerPrefs.Save();
        }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
        public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

        internal static void Log(string condition, string stackTrace, LogType type) {
            if (logMessageReceived == null) return;
            foreach (LogCallback h in logMessageReceived.GetInvocationList()) {
                try { h(condition, stackTrace, type); } catch (Exception) { }
            }
        }
        internal static void Reset() { QuitRequested = false; logMessageReceived = null; }
    }

    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
    }

    // Kept in <data folder>/prefs.txt, one "type<TAB>key<TAB>value" a line; written on Save() and on quit.
    public static class PlayerPrefs {
        static Dictionary<string, object> s_Values;
        static string s_Dir;

        static Dictionary<string, object> Values {
            get {
                string dir = Application.persistentDataPath;
                if (s_Values == null || s_Dir != dir) Load(dir);
                return s_Values;
            }
        }

        static void Load(string dir) {
            s_Dir = dir;
            s_Values = new Dictionary<string, object>();
            string file = Path.Combine(dir, "prefs.txt");
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8)) {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]), v = Unescape(p[2]);
                switch (p[0]) {
                    case "i": s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "f": s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    default: s_Values[key] = v; break;
                }
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save() {
            Dictionary<string, object> values = Values;
            var sb = new StringBuilder();
            foreach (var kv in values) {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(Path.Combine(s_Dir, "prefs.txt"), sb.ToString(), new UTF8Encoding(false));
        }

        // Stand-in only: forget the cached values (the data folder may have changed).
        internal static void Reload() { s_Values = null; }
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone => true;
        public float progress => 1f;
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    // What the scene registered (Register is stand-in only) under "folder/name" paths.
    public static class Resources {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static void Register(string path, Object asset) {
            if (asset is GameObject go) EngineHost.Asset(go);
            s_Assets.Add(new KeyValuePair<string, Object>(Norm(path), asset));
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) {
            string p = Norm(path);
            foreach (var kv in s_Assets)
                if (kv.Key == p && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value)) return kv.Value;
            return null;
        }
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { m_Asset = Load(path) };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { m_Asset = Load<T>(path) };
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance) {
            string p = Norm(path);
            return s_Assets.Where(kv => (p.Length == 0 || kv.Key == p || kv.Key.StartsWith(p + "/")) && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value))
                .Select(kv => kv.Value).ToArray();
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static void Clear() => s_Assets.Clear();
    }

    public static class Debug {
        // Stand-in only: silences Log (warnings and errors still print).
        public static bool Quiet;

        public static bool isDebugBuild => false;

        static void Write(string prefix, object message, LogType type) {
            string text = message == null ? "Null" : message.ToString();
            if (type != LogType.Log || !Quiet) Console.WriteLine(prefix + text);
            Application.Log(text, "", type);
        }

        public static void Log(object message) => Write("", message, LogType.Log);
        public static void Log(object message, Object context) => Write("", message, LogType.Log);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args), LogType.Log);
        public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message, LogType.Warning);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args), LogType.Warning);
        public static void LogError(object message) => Write("Error: ", message, LogType.Error);
        public static void LogError(object message, Object context) => Write("Error: ", message, LogType.Error);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args), LogType.Error);
        public static void LogException(Exception exception) {
            // The type, message and the first frames of the stack.
            string[] lines = (exception?.ToString() ?? "Null").Split('\n');
            Console.WriteLine("Error: " + string.Join("\n", lines.Take(4)).TrimEnd());
            Application.Log(exception?.Message, exception?.StackTrace, LogType.Exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write("Error: ", "Assertion failed", LogType.Assert); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Error: ", message, LogType.Assert); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen {
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 320f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
    }

    public static class Handheld {
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static void Vibrate() { }
    }

    public static class SystemInfo {
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceModel => "stand-in";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 2048;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }

    // Driven by EngineHost.Tap: a press on the next frame, its release on the one after.
    public static class Input {
        static readonly Queue<Vector3> s_Taps = new Queue<Vector3>();
        static Vector3 s_Position;
        static bool s_Down, s_Held, s_Up;

        public static Vector3 mousePosition => s_Position;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static int touchCount => s_Held || s_Up ? 1 : 0;
        public static bool touchSupported => true;
        public static bool touchPressureSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKey => s_Held;
        public static bool anyKeyDown => s_Down;
        public static Touch GetTouch(int index) {
            if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
            return new Touch { position = s_Position, phase = s_Down ? TouchPhase.Began : s_Up ? TouchPhase.Ended : TouchPhase.Stationary, tapCount = 1, pressure = 1f, maximumPossiblePressure = 1f };
        }
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static float GetAxis(string axisName) => 0f;

        internal static void Tap(Vector3 screen) => s_Taps.Enqueue(screen);

        internal static void BeginFrame() {
            s_Down = s_Up = false;
            if (s_Held) {
                s_Held = false;
                s_Up = true;
            } else if (s_Taps.Count > 0) {
                s_Position = s_Taps.Dequeue();
                s_Down = s_Held = true;
            }
        }

        internal static void Reset() {
            s_Taps.Clear();
            s_Down = s_Held = s_Up = false;
            s_Position = Vector3.zero;
        }
    }

    public struct LayerMask {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Map", "Stones", "Player", "Items", "Enemies", "Background" };

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        public static int GetMask(params string[] layerNames) {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute {
        public ContextMenu(string itemName) { }
    }
}
