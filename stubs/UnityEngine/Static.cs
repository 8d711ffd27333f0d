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
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        /// <summary>
        /// Simulated unscaled time in this stub, unlike Unity, where this is the real time since
        /// startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float fixedDeltaTime { get; set; } = 0.02f;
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

    public enum LogType { Error, Assert, Warning, Exception }

    public static class Application {
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A fixed value here, while Unity reports the version set in the player settings.
        /// </summary>
        public static string version => "1.0";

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
        /// <summary>
        /// The same folder as persistentDataPath in this stub; in Unity the two are different
        /// folders.
        /// </summary>
        public static string dataPath => persistentDataPath;

        /// <summary>
        /// Only logs and saves the prefs here; in a Unity player Quit closes the application.
        /// </summary>
        public static void Quit() {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
        }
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

        public static void SetInt(string key, int value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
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
    }

    // What the scene registered (Register is stand-in only) under "folder/name" paths.
    public static class Resources {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static void Register(string path, Object asset) {
            if (asset is GameObject go) EngineHost.Asset(go);
            s_Assets.Add(new KeyValuePair<string, Object>(Norm(path), asset));
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) {
            string p = Norm(path);
            foreach (var kv in s_Assets)
                if (kv.Key == p && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value)) return kv.Value;
            return null;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance) {
            string p = Norm(path);
            return s_Assets.Where(kv => (p.Length == 0 || kv.Key == p || kv.Key.StartsWith(p + "/")) && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value))
                .Select(kv => kv.Value).ToArray();
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static void Clear() => s_Assets.Clear();
    }

    public static class Debug {
        /// <summary>
        /// Always false here, while Unity gives true in the editor.
        /// </summary>
        public static bool isDebugBuild => false;

        static void Write(string prefix, object message) => Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) {
            // The type, message and the first frames of the stack.
            string[] lines = (exception?.ToString() ?? "Null").Split('\n');
            Console.WriteLine("Error: " + string.Join("\n", lines.Take(4)).TrimEnd());
        }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1280 by 720 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static bool fullScreen { get; set; } = true;
    }

    public static class Handheld {
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        /// <summary>
        /// Empty in this stub; on a Unity handheld device it vibrates.
        /// </summary>
        public static void Vibrate() { }
    }

    // Driven by EngineHost.Tap: a press on the next frame, its release on the one after.
    public static class Input {
        static readonly Queue<Vector3> s_Taps = new Queue<Vector3>();
        static Vector3 s_Position;
        static bool s_Down, s_Held;

        public static Vector3 mousePosition => s_Position;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;

        internal static void Tap(Vector3 screen) => s_Taps.Enqueue(screen);

        internal static void BeginFrame() {
            s_Down = false;
            if (s_Held) {
                s_Held = false;
            } else if (s_Taps.Count > 0) {
                s_Position = s_Taps.Dequeue();
                s_Down = s_Held = true;
            }
        }

        internal static void Reset() {
            s_Taps.Clear();
            s_Down = s_Held = false;
            s_Position = Vector3.zero;
        }
    }

    public struct LayerMask {
        // The scene's layers that the game asks for.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> { { "Map", 8 }, { "Stones", 9 } };

        public static int NameToLayer(string layerName) => layerName != null && s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        internal readonly Type m_Required;
        public RequireComponent(Type requiredComponent) { m_Required = requiredComponent; }
    }
}
