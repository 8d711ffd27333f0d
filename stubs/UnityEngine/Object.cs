// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int s_NextId;
        internal int m_Id = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

        // Assets (sprites, materials, clips) are copied member-wise.
        internal virtual Object CloneAsset() {
            var o = (Object)MemberwiseClone();
            o.m_Id = ++s_NextId;
            o.name = name + "(Clone)";
            return o;
        }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b) {
            bool an = !a, bn = !b;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && !this);
        public override int GetHashCode() => m_Id;

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        /// <summary>
        /// This does nothing here, whereas Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, (position, rotation));

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) {
            var list = new List<Object>();
            foreach (GameObject go in Engine.objects) {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components)
                    if (c && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            m_Transform = (Transform)Engine.Construct(typeof(Transform), this);
            m_Components.Add(m_Transform);
            Engine.objects.Add(this);
            Engine.Register(m_Transform);
        }
        public GameObject(string name, params Type[] components) : this(name) {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, while Unity throws for a tag that is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy {
            get {
                for (Transform t = m_Transform; t != null; t = t.m_Parent) {
                    GameObject g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_Destroyed) return false;
                    if (t.m_Parent == null && g.m_Asset) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value) {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.ActivateTree(this);
            else if (was && !now) Engine.DeactivateTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>() {
            foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type) {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> list) {
            if (!inactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            foreach (Transform ch in go.m_Transform.m_Children) Collect(ch.m_GameObject, inactive, list);
        }
        public T GetComponentInParent<T>() {
            for (Transform t = m_Transform; t != null; t = t.m_Parent) {
                if (!t.m_GameObject.activeInHierarchy) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) {
            // A missing receiver logs a warning here, whereas Unity, with its default
            // RequireReceiver option, logs an error.
            if (!Engine.SendMessage(this, methodName, Array.Empty<object>()))
                Debug.LogWarning("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);

        // Copies engine state that plain field copying cannot (see Cloner).
        internal virtual void CopyFrom(Component source) { }
        // Called for engine components when their object becomes active or inactive in the hierarchy.
        internal virtual void OnActivation(bool active) { }
    }

    public class Behaviour : Component {
        internal bool m_Enabled = true;

        public bool enabled {
            get => m_Enabled;
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
        internal virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;
        internal ScriptMessages m_Messages;

        public bool useGUILayout { get; set; } = true;

        internal override void OnEnabledChanged() {
            if (!m_Awoken || !m_GameObject.activeInHierarchy || EngineHost.Loading) return;
            if (m_Enabled && !m_EnableCalled) {
                m_EnableCalled = true;
                Engine.Call(this, "OnEnable");
            } else if (!m_Enabled && m_EnableCalled) {
                m_EnableCalled = false;
                Engine.Call(this, "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, Array.Empty<object>()));
        }
        public void StopCoroutine(IEnumerator routine) {
            foreach (Coroutine c in Engine.coroutines) if (c.m_Owner == this && c.m_Root == routine) c.Stop();
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
    }
}
