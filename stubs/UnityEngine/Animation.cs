// Stand-in for the Unity engine: legacy Animation and Animator playing named clips of a set length and firing their events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public sealed class AnimationEvent {
        public float time { get; set; }
        public string functionName { get; set; } = "";

        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    public sealed class AnimationClip : Object {
        internal float m_Length;
        internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Stand-in only: clips have no curves, only a length and events.
        public AnimationClip(string name, float length) { this.name = name; m_Length = length; }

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
        // the playback; ended is set when the clip reaches its edge.
        internal bool Advance(GameObject go, ref float time, float delta, bool fresh, Func<bool> valid, out bool ended) {
            ended = false;
            if (delta == 0f) return true;
            float len = Math.Max(0f, m_Length), a = time, b = a + delta;
            if (delta > 0f) {
                bool past = a >= len - Eps && !(fresh && a <= Eps);
                ended = b >= len - Eps;
                if (!past && !Fire(go, a, ended ? len : b, fresh && a <= Eps, valid)) return false;
            } else {
                bool past = a <= Eps;
                ended = b <= Eps;
                if (!past && !Fire(go, a, ended ? 0f : b, false, valid)) return false;
            }
            time = b;
            return true;
        }

        bool Fire(GameObject go, float from, float to, bool includeFrom, Func<bool> valid) {
            IEnumerable<AnimationEvent> list = to >= from
                ? m_Events.Where(e => (e.time > from + Eps || includeFrom && e.time >= from - Eps) && e.time <= to + Eps)
                : m_Events.Where(e => e.time < from - Eps && e.time >= to - Eps).Reverse();
            foreach (AnimationEvent e in list.ToArray()) {
                if (!go || !go.activeInHierarchy) return false;
                Dispatch(go, e);
                if (!valid()) return false;
            }
            return true;
        }

        // SendMessage semantics: every script on the object that has the method (the scene's events
        // carry no parameter).
        internal static void Dispatch(GameObject go, AnimationEvent e) {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray()) {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                MethodInfo m = Engine.FindMethod(mb.GetType(), e.functionName, 0);
                if (m == null) continue;
                any = true;
                Engine.Invoke(mb, m, Array.Empty<object>());
            }
            if (!any)
                Debug.LogWarning("AnimationEvent '" + e.functionName + "' on object '" + go.name + "' has no receiver!");
        }
    }

    public sealed class AnimationState {
        internal AnimationClip m_Clip;
        internal string m_Name;
        internal float m_Time;
        internal float m_Speed = 1f;
        internal bool m_Enabled;
        internal int m_Version;
        internal bool m_Fresh;

        public AnimationClip clip => m_Clip;
        public float length => m_Clip.m_Length;
        public float time { get => m_Time; set { m_Time = value; m_Version++; } }
        public float speed { get => m_Speed; set => m_Speed = value; }

        internal AnimationState Copy() => (AnimationState)MemberwiseClone();
    }

    // Legacy Animation: a clip plays once, then its state stops and rewinds.
    public sealed class Animation : Behaviour {
        internal AnimationClip m_Clip;
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying => m_States.Any(s => s.m_Enabled);

        // The state of a clip the scene added; null for an unknown name, as in the engine.
        public AnimationState this[string name] => m_States.FirstOrDefault(x => x.m_Name == name);

        public void AddClip(AnimationClip clip, string newName) {
            AnimationState s = this[newName];
            if (s == null) m_States.Add(new AnimationState { m_Clip = clip, m_Name = newName });
            else s.m_Clip = clip;
        }

        public bool Play() {
            if (m_Clip == null) return false;
            AnimationState s = m_States.FirstOrDefault(x => x.m_Clip == m_Clip);
            return Play(s != null ? s.m_Name : m_Clip.name);
        }
        public bool Play(string animation) {
            if (!m_GameObject.activeInHierarchy) return false;
            AnimationState s = this[animation];
            if (s == null) {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState o in m_States)
                if (o != s && o.m_Enabled) { o.m_Enabled = false; o.m_Time = 0f; o.m_Version++; }
            if (!s.m_Enabled) s.m_Fresh = true;
            s.m_Enabled = true;
            s.m_Version++;
            return true;
        }
        public void Stop() {
            foreach (AnimationState s in m_States) { s.m_Enabled = false; s.m_Time = 0f; s.m_Version++; }
        }
        // Applies the pose at the current time: nothing to draw here.
        public void Sample() { }

        internal override void OnActivation(bool active) {
            if (!active) Stop();
            else if (m_Clip != null && m_Enabled) Play();
        }

        internal override void CopyFrom(Component source) {
            var a = (Animation)source;
            m_States = a.m_States.Select(s => { AnimationState c = s.Copy(); c.m_Enabled = false; c.m_Time = 0f; return c; }).ToList();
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
            int version = s.m_Version;
            float t = s.m_Time;
            if (!s.m_Clip.Advance(m_GameObject, ref t, delta, s.m_Fresh, () => s.m_Version == version && s.m_Enabled, out bool ended)) return;
            if (delta != 0f) s.m_Fresh = false;
            s.m_Time = t;
            if (!ended) return;
            s.m_Enabled = false;
            s.m_Time = 0f;
        }
    }

    public struct AnimatorStateInfo {
        internal string m_Name;

        public bool IsName(string name) => m_Name != null && (name == m_Name || name.EndsWith("." + m_Name));
        // The scene's states all play at speed 1.
        public float speed => 1f;
    }

    // States are the clips given to AddClip (stand-in only), by clip name. Play and SetTrigger apply
    // on the next update (the frame's, or a manual Update(dt)).
    public class Animator : Behaviour {
        internal float m_Speed = 1f;
        Dictionary<string, AnimationClip> m_States = new Dictionary<string, AnimationClip>();
        List<(string from, string to, string trigger)> m_Transitions = new List<(string, string, string)>();
        HashSet<string> m_Triggers = new HashSet<string>();
        string m_Current;
        float m_Time;
        bool m_Playing;
        string m_Pending;
        float m_PendingTime;
        int m_Version;
        bool m_Fresh;

        public float speed { get => m_Speed; set => m_Speed = value; }

        // Stand-in only: a state named after the clip.
        public void AddClip(AnimationClip clip) => m_States[clip.name] = clip;

        // Stand-in only: a transition of the controller. A null trigger leaves at the end of from's clip
        // (exit time); a null from is the entry, taken when no state plays.
        public void AddTransition(string from, string to, string trigger = null) => m_Transitions.Add((from, to, trigger));

        // Takes the transition out of the state that plays (or is about to) for a set trigger; a
        // trigger is used up by its transition.
        void Follow() {
            string at = m_Pending ?? m_Current;
            var t = m_Transitions.FirstOrDefault(x => x.from == at && (at == null || x.trigger != null && m_Triggers.Contains(x.trigger)));
            if (t.to == null) return;
            if (t.trigger != null) m_Triggers.Remove(t.trigger);
            Play(t.to, -1, 0f);
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        // An unknown state plays nothing, as in the engine.
        public void Play(string stateName, int layer, float normalizedTime) {
            if (!m_States.ContainsKey(stateName)) {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName + " on " + name);
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime) && m_Pending == null && m_Playing && m_Current == stateName) return;
            m_Pending = stateName;
            m_PendingTime = normalizedTime;
            m_Version++;
        }

        // A trigger naming a state plays it; any other trigger is remembered until a transition uses it.
        public void SetTrigger(string name) {
            if (m_States.ContainsKey(name)) Play(name, -1, 0f);
            else { m_Triggers.Add(name); Follow(); }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_Current };

        // Old API: stops playback where it is.
        public void Stop() { m_Playing = false; m_Pending = null; m_Version++; }

        // Applies a pending Play, then advances the current state by deltaTime * speed at once.
        public void Update(float deltaTime) {
            if (m_Pending == null && m_Current == null) Follow();
            for (int guard = 0; m_Pending != null && guard < 8; guard++) {
                AnimationClip p = m_States[m_Pending];
                m_Current = m_Pending;
                m_Pending = null;
                m_Time = float.IsNegativeInfinity(m_PendingTime) ? 0f : m_PendingTime * p.m_Length;
                m_Playing = true;
                m_Fresh = true;
                m_Version++;
                Follow();
            }
            if (!m_Playing || m_Current == null) return;
            float delta = deltaTime * m_Speed, t = m_Time;
            int version = m_Version;
            // Not looping: holds at its end while time runs on (normalizedTime above 1).
            if (!m_States[m_Current].Advance(m_GameObject, ref t, delta, m_Fresh, () => m_Version == version, out bool ended)) return;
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
            m_States = new Dictionary<string, AnimationClip>(a.m_States);
            m_Transitions = new List<(string, string, string)>(a.m_Transitions);
            m_Current = m_Pending = null;
            m_Playing = false;
            m_Time = 0f;
        }

        internal static void StepAll(float dt) {
            foreach (Animator an in Engine.animators.ToArray()) {
                if (an.m_Destroyed || !an.m_Enabled || !an.m_GameObject.activeInHierarchy) continue;
                an.Update(dt);
            }
        }
    }
}
