// Stand-in for the Unity engine: legacy Animation and Animator playing named clips of a set length and firing their events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class Motion : Object { }

    public sealed class AnimationEvent {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimationState animationState { get; internal set; }

        public AnimationEvent() { }
        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    public sealed class AnimationClip : Motion {
        internal float m_Length = 1f;
        internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }
        // Stand-in only.
        public AnimationClip(string name, float length) { this.name = name; m_Length = length; }

        // Settable in the stand-in: clips have no curves, only a length (1 s unless set).
        public float length { get => m_Length; set => m_Length = value; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop;
        public bool empty => false;
        public AnimationEvent[] events {
            get => m_Events.ToArray();
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); Sort(); }
        }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); Sort(); }
        void Sort() => m_Events = m_Events.OrderBy(e => e.time).ToList();

        internal override Object CloneAsset() {
            var c = (AnimationClip)base.CloneAsset();
            c.m_Events = m_Events.Select(e => e.Copy()).ToList();
            return c;
        }

        const float Eps = 1e-5f;

        // Moves time by delta and fires the events passed: from < t <= to going forward (t == 0 too
        // when the clip starts fresh), to <= t < from going back. Returns false when a handler changed
        // the playback; ended is set when a clip that does not loop reaches its edge.
        internal bool Advance(GameObject go, ref float time, float delta, bool loop, bool fresh, Func<bool> valid, AnimationState state, out bool ended) {
            ended = false;
            if (delta == 0f) return true;
            float len = Math.Max(0f, m_Length), a = time, b = a + delta;
            if (loop && len > 0f) {
                for (int guard = 0; guard < 1000; guard++) {
                    if (delta > 0f && b >= len - Eps) {
                        if (!Fire(go, a, len, fresh && a <= Eps, valid, state)) return false;
                        a = 0f; b -= len; fresh = true;
                    } else if (delta < 0f && b <= Eps) {
                        if (!Fire(go, a, 0f, false, valid, state)) return false;
                        a = len; b += len;
                    } else break;
                }
                if (!Fire(go, a, b, fresh && a <= Eps, valid, state)) return false;
                time = b;
                return true;
            }
            if (delta > 0f) {
                bool past = a >= len - Eps && !(fresh && a <= Eps);
                ended = b >= len - Eps;
                if (!past && !Fire(go, a, ended ? len : b, fresh && a <= Eps, valid, state)) return false;
            } else {
                bool past = a <= Eps;
                ended = b <= Eps;
                if (!past && !Fire(go, a, ended ? 0f : b, false, valid, state)) return false;
            }
            time = b;
            return true;
        }

        bool Fire(GameObject go, float from, float to, bool includeFrom, Func<bool> valid, AnimationState state) {
            IEnumerable<AnimationEvent> list = to >= from
                ? m_Events.Where(e => (e.time > from + Eps || includeFrom && e.time >= from - Eps) && e.time <= to + Eps)
                : m_Events.Where(e => e.time < from - Eps && e.time >= to - Eps).Reverse();
            foreach (AnimationEvent e in list.ToArray()) {
                if (!go || !go.activeInHierarchy) return false;
                e.animationState = state;
                Dispatch(go, e);
                if (!valid()) return false;
            }
            return true;
        }

        // SendMessage semantics: every script on the object that has the method, with the parameter
        // its signature asks for.
        internal static void Dispatch(GameObject go, AnimationEvent e) {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray()) {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                MethodInfo m = Engine.FindMethod(mb.GetType(), e.functionName, 1);
                if (m == null) continue;
                any = true;
                ParameterInfo[] ps = m.GetParameters();
                object arg = null;
                if (ps.Length == 1) {
                    Type t = ps[0].ParameterType;
                    if (t == typeof(string)) arg = e.stringParameter;
                    else if (t == typeof(float)) arg = e.floatParameter;
                    else if (t == typeof(int) || t.IsEnum || t == typeof(bool)) arg = e.intParameter;
                    else if (t == typeof(AnimationEvent)) arg = e;
                    else if (typeof(Object).IsAssignableFrom(t)) arg = e.objectReferenceParameter;
                }
                Engine.Invoke(mb, m, ps.Length == 1 ? new[] { arg } : Array.Empty<object>());
            }
            if (!any && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogWarning("AnimationEvent '" + e.functionName + "' on object '" + go.name + "' has no receiver!");
        }
    }

    public class TrackedReference { }

    public sealed class AnimationState : TrackedReference {
        internal Animation m_Animation;
        internal AnimationClip m_Clip;
        internal string m_Name;
        internal float m_Time;
        internal float m_Speed = 1f;
        internal bool m_Enabled;
        internal float m_Weight = 1f;
        internal WrapMode m_WrapMode;
        internal int m_Version;
        internal bool m_Fresh;

        public string name { get => m_Name; set => m_Name = value; }
        public AnimationClip clip => m_Clip;
        public float length => m_Clip != null ? m_Clip.length : 0f;
        public float time { get => m_Time; set { m_Time = value; m_Version++; } }
        public float normalizedTime { get => length > 0f ? m_Time / length : 0f; set => time = value * length; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool enabled { get => m_Enabled; set { m_Enabled = value; m_Version++; } }
        public float weight { get => m_Weight; set => m_Weight = value; }
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public int layer { get; set; }

        internal AnimationState Copy(Animation owner) {
            var s = (AnimationState)MemberwiseClone();
            s.m_Animation = owner;
            return s;
        }
    }

    // Legacy Animation: Once clips stop and rewind at their end, Loop clips wrap, ClampForever holds.
    public sealed class Animation : Behaviour, IEnumerable {
        internal AnimationClip m_Clip;
        internal bool m_PlayAutomatically = true;
        internal WrapMode m_WrapMode;
        internal bool m_AnimatePhysics;
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }
        public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public bool animatePhysics { get => m_AnimatePhysics; set => m_AnimatePhysics = value; }
        public bool isPlaying => m_States.Any(s => s.m_Enabled);

        // Unknown names get a state with a default clip of 1 s, so a scene need not list every clip.
        public AnimationState this[string name] => State(name);

        AnimationState State(string name) {
            AnimationState s = m_States.FirstOrDefault(x => x.m_Name == name);
            if (s == null) {
                AnimationClip c = m_Clip != null && m_Clip.name == name ? m_Clip : new AnimationClip(name, 1f);
                s = new AnimationState { m_Animation = this, m_Clip = c, m_Name = name };
                m_States.Add(s);
            }
            return s;
        }

        public void AddClip(AnimationClip clip, string newName) {
            AnimationState s = m_States.FirstOrDefault(x => x.m_Name == newName);
            if (s == null) m_States.Add(new AnimationState { m_Animation = this, m_Clip = clip, m_Name = newName });
            else s.m_Clip = clip;
        }
        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.m_Name == clipName);
        public void RemoveClip(AnimationClip clip) => m_States.RemoveAll(s => s.m_Clip == clip);
        public AnimationClip GetClip(string name) => m_States.FirstOrDefault(s => s.m_Name == name)?.m_Clip;
        public int GetClipCount() => m_States.Count;

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) {
            if (m_Clip == null) return false;
            AnimationState s = m_States.FirstOrDefault(x => x.m_Clip == m_Clip) ?? State(m_Clip.name);
            return Play(s.m_Name, mode);
        }
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode) {
            if (!m_GameObject.activeInHierarchy) return false;
            AnimationState s = State(animation);
            foreach (AnimationState o in m_States)
                if (o != s && o.m_Enabled) { o.m_Enabled = false; o.m_Time = 0f; o.m_Version++; }
            if (!s.m_Enabled) s.m_Fresh = true;
            s.m_Enabled = true;
            s.m_Version++;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public bool IsPlaying(string name) => m_States.Any(s => s.m_Name == name && s.m_Enabled);
        public void Stop() {
            foreach (AnimationState s in m_States) { s.m_Enabled = false; s.m_Time = 0f; s.m_Version++; }
        }
        public void Stop(string name) {
            foreach (AnimationState s in m_States.Where(x => x.m_Name == name)) { s.m_Enabled = false; s.m_Time = 0f; s.m_Version++; }
        }
        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Rewind(string name) { foreach (AnimationState s in m_States.Where(x => x.m_Name == name)) s.time = 0f; }
        // Applies the pose at the current time: nothing to draw here.
        public void Sample() { }

        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();

        internal override void OnActivation(bool active) {
            if (!active) Stop();
            else if (m_PlayAutomatically && m_Clip != null && m_Enabled) Play();
        }

        internal override void CopyFrom(Component source) {
            var a = (Animation)source;
            m_States = a.m_States.Select(s => { AnimationState c = s.Copy(this); c.m_Enabled = false; c.m_Time = 0f; return c; }).ToList();
        }

        internal static void StepAll(float dt) {
            foreach (Animation a in Engine.animations.ToArray())
                if (!a.m_Destroyed && a.m_Enabled && a.m_GameObject.activeInHierarchy) a.Step(dt);
        }

        void Step(float dt) {
            foreach (AnimationState s in m_States.ToArray())
                if (s.m_Enabled) Advance(s, dt * s.m_Speed);
        }

        void Advance(AnimationState s, float delta) {
            AnimationClip clip = s.m_Clip;
            WrapMode wm = s.m_WrapMode != WrapMode.Default ? s.m_WrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode;
            int version = s.m_Version;
            Func<bool> valid = () => s.m_Version == version && s.m_Enabled;
            float t = s.m_Time;
            if (!clip.Advance(m_GameObject, ref t, delta, wm == WrapMode.Loop, s.m_Fresh, valid, s, out bool ended)) return;
            if (delta != 0f) s.m_Fresh = false;
            s.m_Time = t;
            if (!ended) return;
            if (wm == WrapMode.ClampForever) {
                s.m_Time = delta > 0f ? clip.length : 0f;
            } else {
                // Once: stops and rewinds.
                s.m_Enabled = false;
                s.m_Time = 0f;
            }
        }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class RuntimeAnimatorController : Object {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public struct AnimatorStateInfo {
        internal string m_Name;
        internal float m_Time;
        internal float m_Length;
        internal float m_Speed;
        internal bool m_Loop;

        public bool IsName(string name) => m_Name != null && (name == m_Name || name.EndsWith("." + m_Name));
        public bool IsTag(string tag) => false;
        public float normalizedTime => m_Length > 0f ? m_Time / m_Length : 0f;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;
        public int shortNameHash => Animator.StringToHash(m_Name ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + m_Name);
        public int nameHash => fullPathHash;
    }

    // States are the clips given to AddClip (stand-in only), by clip name. Play and SetTrigger apply
    // on the next update (the frame's, or a manual Update(dt)).
    public class Animator : Behaviour {
        internal sealed class State {
            public AnimationClip clip;
            public float speed = 1f;
        }

        internal float m_Speed = 1f;
        internal AnimatorUpdateMode m_UpdateMode;
        internal AnimatorCullingMode m_CullingMode;
        internal RuntimeAnimatorController m_Controller;
        internal bool m_ApplyRootMotion;
        Dictionary<string, State> m_States = new Dictionary<string, State>();
        List<(string from, string to, string trigger)> m_Transitions = new List<(string, string, string)>();
        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        HashSet<string> m_Triggers = new HashSet<string>();
        string m_Current;
        float m_Time;
        bool m_Playing;
        string m_Pending;
        float m_PendingTime;
        int m_Version;
        bool m_Fresh;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public AnimatorUpdateMode updateMode { get => m_UpdateMode; set => m_UpdateMode = value; }
        public AnimatorCullingMode cullingMode { get => m_CullingMode; set => m_CullingMode = value; }
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
        public bool isInitialized => true;
        public int layerCount => 1;

        public static int StringToHash(string name) {
            unchecked {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        // Stand-in only: a state named after the clip; a negative speed plays it backwards from its end.
        public void AddClip(AnimationClip clip, float speed = 1f) => m_States[clip.name] = new State { clip = clip, speed = speed };

        // Stand-in only: a transition of the controller. A null trigger leaves at the end of from's clip
        // (exit time); a null from is the entry, taken when no state plays.
        public void AddTransition(string from, string to, string trigger = null) {
            Get(to);
            m_Transitions.Add((from, to, trigger));
        }

        // Takes the transition out of the state that plays (or is about to) for a set trigger; a
        // trigger is used up by its transition.
        void Follow() {
            string at = m_Pending ?? m_Current;
            var t = m_Transitions.FirstOrDefault(x => x.from == at && (at == null || x.trigger != null && m_Triggers.Contains(x.trigger)));
            if (t.to == null) return;
            if (t.trigger != null) m_Triggers.Remove(t.trigger);
            Play(t.to, -1, 0f);
        }

        State Get(string name) {
            if (!m_States.TryGetValue(name, out State s)) m_States[name] = s = new State { clip = new AnimationClip(name, 1f) };
            return s;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) {
            Get(stateName);
            if (float.IsNegativeInfinity(normalizedTime) && m_Pending == null && m_Playing && m_Current == stateName) return;
            m_Pending = stateName;
            m_PendingTime = normalizedTime;
            m_Version++;
        }
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);

        // A trigger naming a state plays it; any other trigger is remembered until a transition uses it.
        public void SetTrigger(string name) {
            if (m_States.ContainsKey(name)) Play(name, -1, 0f);
            else { m_Triggers.Add(name); Follow(); }
        }
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
        public bool GetTrigger(string name) => m_Triggers.Contains(name);
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => m_Params.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public float GetFloat(string name) => m_Params.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => m_Params.TryGetValue(name, out object v) && v is int i ? i : 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            if (m_Current == null) return new AnimatorStateInfo { m_Speed = 1f };
            State s = m_States[m_Current];
            return new AnimatorStateInfo { m_Name = m_Current, m_Time = m_Time, m_Length = s.clip.length, m_Speed = s.speed, m_Loop = s.clip.isLooping };
        }
        public bool IsInTransition(int layerIndex) => false;
        public bool HasState(int layerIndex, int stateID) => m_States.Keys.Any(k => StringToHash(k) == stateID || StringToHash("Base Layer." + k) == stateID);

        // Old API: stops playback where it is.
        public void Stop() { m_Playing = false; m_Pending = null; m_Version++; }
        public void Rebind() {
            m_Current = m_Pending = null;
            m_Time = 0f;
            m_Playing = false;
            m_Triggers.Clear();
            m_Version++;
        }

        // Applies a pending Play, then advances the current state by deltaTime * speed at once.
        public void Update(float deltaTime) {
            if (m_Pending == null && m_Current == null) Follow();
            for (int guard = 0; m_Pending != null && guard < 8; guard++) {
                State p = m_States[m_Pending];
                m_Current = m_Pending;
                m_Pending = null;
                float nt = float.IsNegativeInfinity(m_PendingTime) ? (p.speed < 0f ? 1f : 0f) : m_PendingTime;
                m_Time = nt * p.clip.length;
                m_Playing = true;
                m_Fresh = true;
                m_Version++;
                Follow();
            }
            if (!m_Playing || m_Current == null) return;
            State s = m_States[m_Current];
            float delta = deltaTime * m_Speed * s.speed, t = m_Time;
            int version = m_Version;
            // Not looping: holds at its end while time runs on (normalizedTime above 1).
            if (!s.clip.Advance(m_GameObject, ref t, delta, s.clip.isLooping, m_Fresh, () => m_Version == version, null, out bool ended)) return;
            if (delta != 0f) m_Fresh = false;
            m_Time = Math.Max(0f, t);
            var exit = m_Transitions.FirstOrDefault(x => x.from == m_Current && x.trigger == null);
            if (ended && exit.to != null) Play(exit.to, -1, 0f);
        }

        internal override void OnActivation(bool active) {
            // The state machine resets when its object is disabled (its entry transition, if any, starts it again).
            if (!active) { m_Current = null; m_Playing = false; m_Time = 0f; m_Version++; }
        }

        internal override void CopyFrom(Component source) {
            var a = (Animator)source;
            m_States = a.m_States.ToDictionary(kv => kv.Key, kv => new State { clip = kv.Value.clip, speed = kv.Value.speed });
            m_Transitions = new List<(string, string, string)>(a.m_Transitions);
            m_Current = m_Pending = null;
            m_Playing = false;
            m_Time = 0f;
        }

        internal static void StepAll(float dt) {
            foreach (Animator an in Engine.animators.ToArray()) {
                if (an.m_Destroyed || !an.m_Enabled || !an.m_GameObject.activeInHierarchy) continue;
                an.Update(an.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : dt);
            }
        }
    }
}
