// Stand-in for the Unity engine: audio sources and clips (no sound; clips only keep their length).
using System;

namespace UnityEngine {
    public sealed class AudioClip : Object {
        internal float m_Length;

        AudioClip() { }
        // Stand-in only: a silent clip of that length in seconds.
        public AudioClip(string name, float length) { this.name = name; m_Length = length; }

        public float length => m_Length;
        public int frequency => 44100;
        public int channels => 1;
        public int samples => (int)(m_Length * 44100);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0f);
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    // Plays in unscaled time: isPlaying stays true until the clip's length has passed (or forever when looping).
    public sealed class AudioSource : Behaviour {
        internal AudioClip m_Clip;
        internal float m_Volume = 1f;
        internal float m_Pitch = 1f;
        internal bool m_Loop;
        internal bool m_Mute;
        internal bool m_PlayOnAwake = true;
        internal float m_SpatialBlend;
        internal int m_Priority = 128;
        internal float m_MinDistance = 1f;
        internal float m_MaxDistance = 500f;
        internal AudioRolloffMode m_Rolloff;
        bool m_Playing;
        bool m_Paused;
        double m_Start;
        double m_End;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public int priority { get => m_Priority; set => m_Priority = value; }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public AudioRolloffMode rolloffMode { get => m_Rolloff; set => m_Rolloff = value; }

        public bool isPlaying => m_Playing && !m_Paused && m_Enabled && m_GameObject.activeInHierarchy && (m_Loop || Time.s_Unscaled < m_End - 1e-6);
        public float time {
            get {
                if (!isPlaying || m_Clip == null || m_Clip.length <= 0f) return 0f;
                double t = Math.Max(0, (Time.s_Unscaled - m_Start) * Math.Abs(m_Pitch));
                return (float)(m_Loop ? t % m_Clip.length : t);
            }
            set { m_Start = Time.s_Unscaled - value / Math.Max(0.01f, Math.Abs(m_Pitch)); SetEnd(); }
        }

        void SetEnd() => m_End = m_Start + (m_Clip != null ? m_Clip.length / Math.Max(0.01f, Math.Abs(m_Pitch)) : 0f);

        public void Play() => PlayDelayed(0f);
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay) {
            if (m_Clip == null || !m_Enabled || !m_GameObject.activeInHierarchy) return;
            m_Playing = true;
            m_Paused = false;
            m_Start = Time.s_Unscaled + delay;
            SetEnd();
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) {
            if (clip == null || !m_Enabled || !m_GameObject.activeInHierarchy) return;
            double end = Time.s_Unscaled + clip.length;
            if (!isPlaying) { m_Playing = true; m_Start = Time.s_Unscaled; m_End = end; } else if (!m_Loop) m_End = Math.Max(m_End, end);
        }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;

        internal override void OnActivation(bool active) {
            if (!active) m_Playing = false;
            else if (m_PlayOnAwake && m_Enabled) Play();
        }
        internal override void OnEnabledChanged() {
            if (!m_Enabled) m_Playing = false;
            else if (m_PlayOnAwake && m_GameObject.activeInHierarchy) Play();
        }
        internal override void CopyFrom(Component source) { m_Playing = false; }
    }

    public sealed class AudioListener : Behaviour {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
