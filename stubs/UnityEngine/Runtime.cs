// Stand-in for the Unity engine: the player loop (EngineHost), lifecycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    // The host's side of the stand-in: builds, starts and steps the simulated scene.
    public static class EngineHost {
        public const float FrameTime = 1f / 30f;

        // While true, AddComponent and SetActive only construct and flag; StartScene wakes everything.
        public static bool Loading;

        public static void StartScene() {
            Loading = false;
            foreach (GameObject go in Engine.objects.ToArray())
                if (go && go.activeInHierarchy) Engine.ActivateObject(go);
            SendToAll("OnApplicationPause", false);
        }

        public static void Run(float seconds) {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        // To every enabled script on an active object; OnApplicationQuit also writes PlayerPrefs.
        public static void SendToAll(string message, params object[] args) {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled && mb.gameObject.activeInHierarchy)
                    Engine.Call(mb, message, args);
            if (message == "OnApplicationQuit") PlayerPrefs.Save();
        }

        // By name, or by a "Root/Child/..." path; active or inactive; scene objects before assets.
        public static GameObject Find(string nameOrPath) {
            if (string.IsNullOrEmpty(nameOrPath)) return null;
            string path = nameOrPath.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (bool assets in new[] { false, true }) {
                foreach (GameObject go in Engine.objects) {
                    if (!go || Engine.IsAsset(go) != assets) continue;
                    if (slash < 0) {
                        if (go.name == path) return go;
                    } else if (go.transform.parent == null && go.name == path.Substring(0, slash)) {
                        Transform t = go.transform.Find(path.Substring(slash + 1));
                        if (t != null) return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static IEnumerable<GameObject> AllObjects => Engine.objects.Where(o => o && !Engine.IsAsset(o)).ToArray();

        // Marks an object (a prefab) as an asset: it keeps its active flag for its clones, but takes no
        // part in the scene (no messages, physics or Find by default). Resources.Register does the same.
        public static GameObject Asset(GameObject go) {
            go.m_Asset = true;
            return go;
        }

        public static void Reset() {
            Loading = false;
            foreach (GameObject go in Engine.objects.ToArray())
                if (go && go.transform.parent == null) Engine.DestroyNow(go);
            Engine.Clear();
            Physics2D.Reset();
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            PlayerPrefs.Reload();
            EventSystems.EventSystem.s_Current = null;
        }

        // A touch at a world point: mouse down on the next frame, up on the one after.
        public static void Tap(Vector2 world) {
            Camera cam = Camera.main;
            Vector3 screen = cam != null ? cam.WorldToScreenPoint(world) : Camera.WorldToScreen(world, Vector3.zero, 5f);
            Input.Tap(screen);
        }
    }

    // The per-frame messages of a script type, looked up once.
    internal sealed class ScriptMessages {
        static readonly Dictionary<Type, ScriptMessages> s_Types = new Dictionary<Type, ScriptMessages>();
        public MethodInfo fixedUpdate, update, lateUpdate;

        internal static ScriptMessages Of(Type t) {
            if (!s_Types.TryGetValue(t, out ScriptMessages m))
                s_Types[t] = m = new ScriptMessages { fixedUpdate = Engine.FindMethod(t, "FixedUpdate", 0), update = Engine.FindMethod(t, "Update", 0), lateUpdate = Engine.FindMethod(t, "LateUpdate", 0) };
            return m;
        }
    }

    internal sealed class InvokeEntry {
        public MonoBehaviour owner;
        public string name;
        public double due;
        public float repeat;
        public MethodInfo method;
    }

    internal static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Renderer> renderers = new List<Renderer>();
        internal static readonly List<Animation> animations = new List<Animation>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static int tick;
        static bool s_Compact;

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static bool IsAsset(GameObject go) => go.transform.root.gameObject.m_Asset;

        // Every live component, and the kinds the frame steps through, in creation order.
        internal static void Register(Component c) {
            components.Add(c);
            switch (c) {
                case MonoBehaviour mb:
                    mb.m_Messages = ScriptMessages.Of(mb.GetType());
                    behaviours.Add(mb);
                    break;
                case Collider2D x: colliders.Add(x); break;
                case Renderer x: renderers.Add(x); break;
                case Animation x: animations.Add(x); break;
                case Animator x: animators.Add(x); break;
                case Camera x: cameras.Add(x); break;
            }
        }

        static void Compact() {
            objects.RemoveAll(o => o.m_Destroyed);
            components.RemoveAll(c => c.m_Destroyed);
            behaviours.RemoveAll(c => c.m_Destroyed);
            colliders.RemoveAll(c => c.m_Destroyed);
            renderers.RemoveAll(c => c.m_Destroyed);
            animations.RemoveAll(c => c.m_Destroyed);
            animators.RemoveAll(c => c.m_Destroyed);
            cameras.RemoveAll(c => c.m_Destroyed);
            pendingStart.RemoveAll(c => c.m_Destroyed);
            invokes.RemoveAll(i => !i.owner);
        }

        internal static void Clear() {
            foreach (System.Collections.IList l in new System.Collections.IList[] { objects, components, behaviours, colliders, renderers, animations, animators, cameras, coroutines, invokes, destroyQueue, delayed, pendingStart })
                l.Clear();
        }

        // ---- construction ----

        // The component's constructor runs with gameObject already set.
        internal static Component Construct(Type t, GameObject go) {
            // The gameObject reference is set before the constructor runs, so a constructor that
            // reads it works here, unlike Unity, where a script's constructor may not touch its
            // gameObject.
            var c = (Component)RuntimeHelpers.GetUninitializedObject(t);
            c.m_GameObject = go;
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) throw new MissingMethodException(t.FullName + " has no parameterless constructor");
            try {
                ctor.Invoke(c, null);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            }
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type) {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition) {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Required) == null && !rc.m_Required.IsAbstract) AddComponent(go, rc.m_Required);
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ReplaceTransform(go);
                return go.m_Transform;
            }
            Component c = Construct(type, go);
            go.m_Components.Add(c);
            Register(c);
            if (!EngineHost.Loading && go.activeInHierarchy) ActivateComponent(c);
            return c;
        }

        internal static void ReplaceTransform(GameObject go) {
            Transform old = go.m_Transform;
            var rt = (RectTransform)Construct(typeof(RectTransform), go);
            rt.CopyTransform(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) {
                List<Transform> sib = old.m_Parent.m_Children;
                sib[sib.IndexOf(old)] = rt;
            }
            foreach (Transform ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            old.m_Children.Clear();
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            int i = components.IndexOf(old);
            if (i >= 0) components[i] = rt; else components.Add(rt);
            old.m_Destroyed = true;
        }

        // ---- activation ----

        internal static void ActivateTree(GameObject go) {
            if (EngineHost.Loading || !go.activeInHierarchy) return;
            ActivateObject(go);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.activeInHierarchy) ActivateTree(ch.m_GameObject);
        }

        internal static void ActivateObject(GameObject go) {
            foreach (Component c in go.m_Components.ToArray()) ActivateComponent(c);
        }

        internal static void ActivateComponent(Component c) {
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (c is MonoBehaviour mb) {
                if (!mb.m_Awoken) {
                    mb.m_Awoken = true;
                    Call(mb, "Awake");
                }
                if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) {
                    mb.m_EnableCalled = true;
                    if (!mb.m_Started) pendingStart.Add(mb);
                    Call(mb, "OnEnable");
                }
            } else {
                c.OnActivation(true);
            }
        }

        internal static void DeactivateTree(GameObject go) {
            foreach (Component c in go.m_Components.ToArray()) {
                if (c is MonoBehaviour mb) {
                    StopCoroutines(mb);
                    if (mb.m_EnableCalled) {
                        mb.m_EnableCalled = false;
                        Call(mb, "OnDisable");
                    }
                } else {
                    c.OnActivation(false);
                }
            }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) DeactivateTree(ch.m_GameObject);
        }

        // ---- messages ----

        // The most-derived method of that name, any access level; one taking argCount parameters is
        // preferred, else a parameterless one.
        internal static MethodInfo FindMethod(Type type, string name, int argCount) {
            var key = (type, name, argCount);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType) {
                MethodInfo zero = null;
                foreach (MethodInfo m in t.GetMethods(All)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount) { found = m; break; }
                    if (n == 0) zero = m;
                }
                if (found == null) found = zero;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static object[] Args(MethodInfo m, object[] args) {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            var res = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) {
                object a = i < args.Length ? args[i] : null;
                Type pt = ps[i].ParameterType;
                if (a != null && !pt.IsInstanceOfType(a)) {
                    if (pt.IsEnum) a = Enum.ToObject(pt, a);
                    else if (a is IConvertible && typeof(IConvertible).IsAssignableFrom(pt)) a = Convert.ChangeType(a, pt, System.Globalization.CultureInfo.InvariantCulture);
                }
                res[i] = a;
            }
            return res;
        }

        // Calls a message if the script has it; exceptions are logged, as the engine does.
        internal static bool Call(MonoBehaviour mb, string name, params object[] args) {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(mb, m, args);
            return true;
        }

        internal static void Invoke(object target, MethodInfo m, object[] args) {
            try {
                m.Invoke(target, args.Length == 0 ? null : Args(m, args));
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
        }

        internal static bool SendMessage(GameObject go, string name, object[] args) {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) any |= Call(mb, name, args);
            return any;
        }

        static void ForEachScript(int message) {
            tick++;
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                MethodInfo m = message == 0 ? mb.m_Messages.fixedUpdate : message == 1 ? mb.m_Messages.update : mb.m_Messages.lateUpdate;
                if (m == null || mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !mb.m_EnableCalled || !mb.m_GameObject.activeInHierarchy) continue;
                Invoke(mb, m, Array.Empty<object>());
            }
        }

        static void RunStarts() {
            for (int guard = 0; guard < 100 && pendingStart.Count > 0; guard++) {
                MonoBehaviour[] list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in list) {
                    if (mb.m_Started || mb.m_Destroyed) continue;
                    if (!mb.m_Enabled || !mb.m_EnableCalled || !mb.m_GameObject.activeInHierarchy) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
        }

        // ---- coroutines and Invoke ----

        internal static void StopCoroutines(MonoBehaviour mb) {
            foreach (Coroutine c in coroutines) if (c.m_Owner == mb) c.Stop();
        }

        static void RunCoroutines(int phase) {
            int t = ++tick;
            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.m_Done) continue;
                if (!c.m_Owner || !c.m_Owner.m_GameObject.activeInHierarchy) { c.Stop(); continue; }
                if (c.Ready(phase, t)) c.Step();
            }
            coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null || m.GetParameters().Length != 0) {
                Debug.LogWarning("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = mb, name = name, due = Time.s_Time + time, repeat = repeat, method = m });
        }

        static void RunInvokes() {
            double now = Time.s_Time + 1e-6;
            foreach (InvokeEntry e in invokes.Where(i => i.due <= now).ToArray()) {
                if (!invokes.Contains(e)) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else invokes.Remove(e);
                if (e.owner && !e.owner.m_Destroyed) Invoke(e.owner, e.method, Array.Empty<object>());
            }
            invokes.RemoveAll(i => !i.owner);
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t) {
            if (obj is null || obj.m_Destroyed) return;
            if (t > 0f) delayed.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroy() {
            if (delayed.Count > 0) {
                foreach (var kv in delayed.Where(kv => kv.Value <= Time.s_Time + 1e-6).ToArray()) {
                    delayed.Remove(kv);
                    Destroy(kv.Key, 0f);
                }
            }
            for (int guard = 0; guard < 100 && destroyQueue.Count > 0; guard++) {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            if (s_Compact) {
                s_Compact = false;
                Compact();
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj is null || obj.m_Destroyed) return;
            s_Compact = true;
            if (obj is GameObject go) {
                if (go.activeInHierarchy) DeactivateTree(go);
                CallOnDestroy(go);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                MarkDestroyed(go);
            } else if (obj is Transform) {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            } else if (obj is Component c) {
                if (c is MonoBehaviour mb) {
                    StopCoroutines(mb);
                    if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                } else {
                    c.OnActivation(false);
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            } else {
                obj.m_Destroyed = true;
            }
        }

        static void CallOnDestroy(GameObject go) {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) CallOnDestroy(ch.m_GameObject);
        }

        static void MarkDestroyed(GameObject go) {
            foreach (Transform ch in go.m_Transform.m_Children) MarkDestroyed(ch.m_GameObject);
            foreach (Component c in go.m_Components) {
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        // ---- the frame ----

        internal static void Frame() {
            if (EngineHost.Loading) EngineHost.StartScene();
            Time.BeginFrame(EngineHost.FrameTime);
            Input.BeginFrame();
            RunStarts();
            if (Time.timeScale > 0f) {
                // Exactly one fixed step runs per frame, and it lasts the whole frame time, while
                // Unity runs as many steps of its own fixed length as the elapsed time needs,
                // which may be none or several.
                Time.fixedDeltaTime = Time.s_Delta;
                Time.s_InFixed = true;
                // Contacts are found and their messages sent before FixedUpdate, whereas Unity
                // calls FixedUpdate first and simulates physics after it.
                Physics2D.Step();
                ForEachScript(0);
                RunCoroutines(Coroutine.PhaseFixed);
                Time.s_InFixed = false;
            }
            RunStarts();
            ForEachScript(1);
            RunInvokes();
            RunCoroutines(Coroutine.PhaseFrame);
            Animation.StepAll(Time.deltaTime);
            Animator.StepAll(Time.deltaTime);
            ForEachScript(2);
            Renderer.UpdateVisibility();
            RunCoroutines(Coroutine.PhaseEndOfFrame);
            ProcessDestroy();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal const int PhaseFrame = 0, PhaseFixed = 1, PhaseEndOfFrame = 2;
        const int WaitFrame = 0, WaitSeconds = 1, WaitFixed = 2, WaitEnd = 3, WaitRoutine = 4;

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        int m_Wait;
        int m_Frame;
        int m_Tick;
        double m_Until;
        Coroutine m_Other;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop() => m_Done = true;

        // A routine waiting on this one goes on at once, in the same frame.
        void Finish() {
            m_Done = true;
            foreach (Coroutine c in Engine.coroutines.ToArray())
                if (!c.m_Done && c.m_Wait == WaitRoutine && c.m_Other == this && c.m_Owner && c.m_Owner.gameObject.activeInHierarchy) c.Step();
        }

        internal bool Ready(int phase, int tick) {
            switch (m_Wait) {
                case WaitFrame: return phase == PhaseFrame && m_Frame < Time.frameCount;
                case WaitSeconds: return phase == PhaseFrame && m_Frame < Time.frameCount && Time.s_Time >= m_Until - 1e-5;
                case WaitFixed: return phase == PhaseFixed && m_Tick < tick;
                case WaitEnd: return phase == PhaseEndOfFrame && m_Tick < tick;
                default: return phase == PhaseFrame && (m_Other == null || m_Other.m_Done);
            }
        }

        // Runs the routine until its next yield; a yielded enumerator runs nested at once.
        internal void Step() {
            while (!m_Done) {
                IEnumerator e = m_Stack.Peek();
                bool more;
                try {
                    more = e.MoveNext();
                } catch (Exception ex) {
                    Debug.LogException(ex);
                    m_Done = true;
                    return;
                }
                if (m_Done) return;
                if (!more) {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = e.Current;
                m_Frame = Time.frameCount;
                m_Tick = Engine.tick;
                switch (y) {
                    case WaitForSeconds w: m_Wait = WaitSeconds; m_Until = Time.s_Time + w.m_Seconds; return;
                    case WaitForFixedUpdate _: m_Wait = WaitFixed; return;
                    case WaitForEndOfFrame _: m_Wait = WaitEnd; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        m_Wait = WaitRoutine; m_Other = c; return;
                    case IEnumerator n: m_Stack.Push(n); continue;
                    default: m_Wait = WaitFrame; return;
                }
            }
        }
    }

    // Instantiate: a deep copy of a GameObject hierarchy, references into the copy remapped.
    internal static class Cloner {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, bool> s_Copyable = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? place) {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var p in pairs) {
                CopyFields(p.Key, p.Value, map, true);
                p.Value.CopyFrom(p.Key);
            }
            Transform rt = root.m_Transform;
            if (parent != null) {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            } else {
                rt.m_LocalPosition = src.m_Transform.position;
                rt.m_LocalRotation = src.m_Transform.rotation;
                rt.m_LocalScale = src.m_Transform.lossyScale;
            }
            if (place.HasValue) { rt.position = place.Value.pos; rt.rotation = place.Value.rot; }
            Engine.ActivateTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs) {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            if (src.m_Transform is RectTransform) Engine.ReplaceTransform(go);
            go.m_Transform.CopyTransform(src.m_Transform);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components) {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = Engine.Construct(c.GetType(), go);
                go.m_Components.Add(n);
                Engine.Register(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform ch in src.m_Transform.m_Children) {
                if (ch.m_GameObject.m_Destroyed) continue;
                GameObject cg = CopyTree(ch.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static bool Stop(Type t) => t == typeof(MonoBehaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

        // Serialized-like fields: no readonly, [NonSerialized], delegates or non-serializable types;
        // such fields keep the values the clone's constructor gave them.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool component) {
            for (Type t = src.GetType(); t != null && !(component ? Stop(t) : t == typeof(object)); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (!engine && f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    if (!Copyable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool Copyable(Type t) {
            if (s_Copyable.TryGetValue(t, out bool ok)) return ok;
            s_Copyable[t] = false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) ok = true;
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) ok = false;
            else if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve)) ok = true;
            else if (t.IsValueType) ok = !t.IsGenericType || t.IsDefined(typeof(SerializableAttribute), false);
            else if (t.IsArray) ok = t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ok = Copyable(t.GetGenericArguments()[0]);
            else ok = t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !(t.Namespace ?? "").StartsWith("System");
            s_Copyable[t] = ok;
            return ok;
        }

        static object CopyValue(object v, Dictionary<object, object> map) {
            // A null stays null, and an object met twice gets one shared copy, whereas Unity's
            // serializer gives each field of a serializable class its own copy and fills a null
            // one with a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a) {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (v is Events.UnityEventBase ev) return ev.CloneWith(map);
            if (v is AnimationCurve curve) return new AnimationCurve(curve.keys);
            if (!Copyable(t)) return v;
            object copy;
            try {
                copy = Activator.CreateInstance(t, true);
            } catch (MissingMethodException) {
                copy = RuntimeHelpers.GetUninitializedObject(t);
            }
            map[v] = copy;
            CopyFields(v, copy, map, false);
            return copy;
        }

        internal static object Remap(object v, Dictionary<object, object> map) => v != null && map.TryGetValue(v, out object m) ? m : v;
    }
}
