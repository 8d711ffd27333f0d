// Stand-in for the Unity engine: audio sources and clips (no sound; clips only keep their length).

namespace UnityEngine {
    public sealed class AudioClip : Object {
        internal float m_Length;

        AudioClip() { }
        // Stand-in only: a silent clip of that length in seconds.
        public AudioClip(string name, float length) { this.name = name; m_Length = length; }

        public float length => m_Length;
    }

    // Plays in unscaled time: isPlaying stays true until the clip's length has passed (or forever when looping).
    public sealed class AudioSource : Behaviour {
        internal AudioClip m_Clip;
        internal float m_Volume = 1f;
        internal bool m_Loop;
        bool m_Playing;
        double m_End;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        public bool isPlaying => m_Playing && m_Enabled && m_GameObject.activeInHierarchy && (m_Loop || Time.s_Unscaled < m_End - 1e-6);

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay) {
            if (m_Clip == null || !m_Enabled || !m_GameObject.activeInHierarchy) return;
            m_Playing = true;
            m_End = Time.s_Unscaled + delay + m_Clip.length;
        }
        public void Stop() => m_Playing = false;

        internal override void OnActivation(bool active) {
            if (!active) m_Playing = false;
            else if (m_Enabled) Play();
        }
        internal override void OnEnabledChanged() {
            if (!m_Enabled) m_Playing = false;
            else if (m_GameObject.activeInHierarchy) Play();
        }
        internal override void CopyFrom(Component source) { m_Playing = false; }
    }
}
