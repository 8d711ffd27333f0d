/*
 * Plays game sounds on four AudioSources. The main, secondary and looping idle sources carry world
 * sounds, while uiSource carries interface sounds. Each one-shot request picks a random clip,
 * stops whatever that source was playing and starts the new clip, so sounds on the same source cut
 * each other off. The idle source loops one random clip per idle type until it is stopped or
 * another type is asked for. ApplyVolumes recomputes every volume after the master volume, the
 * window flag or the comic flag changes.
 */
using System.Linq;
using UnityEngine;

public class SoundsController : MonoBehaviour {
    public enum IdleTypes {
        IDLE,
        FEAR,
        SMELL
    }

    public static SoundsController instance;

    /// <summary>
    /// Entries keyed by AudioTypes code; several entries with one code give a random pick.
    /// </summary>
    public AudioEntry[] sounds = new AudioEntry[0];

    public AudioSource mainSource;
    public AudioSource uiSource;
    public AudioSource secondarySource;
    public AudioSource idleSource;

    public AudioClip[] idleClips = new AudioClip[0];
    public AudioClip[] fearIdleClips = new AudioClip[0];
    public AudioClip[] smellClips = new AudioClip[0];
    public AudioClip[] ofOfClips = new AudioClip[0];
    public AudioClip[] peeClips = new AudioClip[0];
    public AudioClip[] fearClips = new AudioClip[0];
    public AudioClip[] damageFearClips = new AudioClip[0];

    /// <summary>
    /// Master volume; uiSource always plays at this level.
    /// </summary>
    public float volume = 1f;
    /// <summary>
    /// Factor for world sounds while a window or pause is open, for example 1 × 0.3 = 0.3.
    /// </summary>
    public float windowVolume = 0.3f;

    /// <summary>
    /// Records that an idle loop was requested, even one for which no clip was found.
    /// </summary>
    private bool idlePlaying;
    private IdleTypes currentIdle;
    private bool windowOpened;
    private bool comicsShown;

    /// <summary>
    /// Set in both the constructor and Awake, so the most recently created component becomes
    /// instance.
    /// </summary>
    public SoundsController() {
        instance = this;
    }

    void Awake() {
        instance = this;
        this.ApplyVolumes();
    }

    /// <summary>
    /// Adds a new AudioSource for each source not assigned; every play method calls this first, so
    /// its source is never null.
    /// </summary>
    private void EnsureSources() {
        if (this.mainSource == null) {
            this.mainSource = gameObject.AddComponent<AudioSource>();
        }
        if (this.uiSource == null) {
            this.uiSource = gameObject.AddComponent<AudioSource>();
        }
        if (this.secondarySource == null) {
            this.secondarySource = gameObject.AddComponent<AudioSource>();
        }
        if (this.idleSource == null) {
            this.idleSource = gameObject.AddComponent<AudioSource>();
        }
    }

    public AudioClip GetRandomSoundClip(AudioTypes type) {
        // Skips null entries and entries without a clip; with no match the clip is null and
        // nothing is played.
        var entries = this.sounds.Where(e => e != null && e.code == type && e.sound != null).ToArray();
        if (entries.Length == 0) {
            return null;
        }
        // Integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
        // picked.
        return entries[Random.Range(0, entries.Length)].sound;
    }

    public AudioTypes GetRandomSoundType(AudioTypes[] types) {
        // Returns NONE for a null or empty array.
        if (types == null || types.Length == 0) {
            return AudioTypes.NONE;
        }
        return types[Random.Range(0, types.Length)];
    }

    public void PlaySound(AudioTypes type) {
        this.EnsureSources();
        this.Play(this.mainSource, this.GetRandomSoundClip(type));
    }

    public void PlaySoundUI(AudioTypes type) {
        this.EnsureSources();
        this.Play(this.uiSource, this.GetRandomSoundClip(type));
    }

    public void PlaySoundSecondary(AudioTypes type) {
        this.EnsureSources();
        this.Play(this.secondarySource, this.GetRandomSoundClip(type));
    }

    public void PlayIdle(IdleTypes type) {
        this.EnsureSources();
        // Asking for the idle that is already looping does not restart it; a different type, or a
        // stopped source, picks a new clip.
        if (this.idlePlaying && this.currentIdle == type && this.idleSource.isPlaying) {
            return;
        }
        // FEAR and SMELL have their own lists; every other type uses idleClips.
        AudioClip clip = this.RandomClip(type == IdleTypes.FEAR ? this.fearIdleClips : type == IdleTypes.SMELL ? this.smellClips : this.idleClips);
        this.currentIdle = type;
        this.idlePlaying = true;
        this.idleSource.Stop();
        // An empty list leaves the source silent; a later call for the same type tries again,
        // since the source is not playing.
        if (clip == null) {
            return;
        }
        this.idleSource.clip = clip;
        this.idleSource.loop = true;
        this.idleSource.Play();
    }

    public void StopIdle() {
        this.EnsureSources();
        this.idlePlaying = false;
        this.idleSource.Stop();
    }

    public void PlayIdleOfOf() {
        this.EnsureSources();
        this.Play(this.secondarySource, this.RandomClip(this.ofOfClips));
    }

    public void PlayIdlePee() {
        this.EnsureSources();
        this.Play(this.secondarySource, this.RandomClip(this.peeClips));
    }

    public void PlayFear() {
        this.EnsureSources();
        this.Play(this.secondarySource, this.RandomClip(this.fearClips));
    }

    public void PlayDamageFear() {
        this.EnsureSources();
        this.Play(this.secondarySource, this.RandomClip(this.damageFearClips));
    }

    // false: a window or the pause screen has closed, so the world sounds come back
    public void OnWindoworPauseClose(bool opened) {
        // True lowers world sounds by windowVolume; UI sounds keep full volume.
        this.windowOpened = opened;
        this.ApplyVolumes();
    }

    public void EnableComicsSnapshot(bool enable) {
        this.comicsShown = enable;
        // A comic also stops the idle loop, which is not restarted when the comic ends.
        if (enable) {
            this.StopIdle();
        }
        this.ApplyVolumes();
    }

    private void ApplyVolumes() {
        this.EnsureSources();
        // A comic overrides the window flag. With volume 0.8 and a window open, world sounds play
        // at 0.24; during a comic they play at 0.
        float world = this.comicsShown ? 0f : this.windowOpened ? this.volume * this.windowVolume : this.volume;
        this.mainSource.volume = world;
        this.secondarySource.volume = world;
        this.idleSource.volume = world;
        this.uiSource.volume = this.volume;
    }

    private AudioClip RandomClip(AudioClip[] clips) {
        if (clips == null || clips.Length == 0) {
            return null;
        }
        return clips[Random.Range(0, clips.Length)];
    }

    private void Play(AudioSource source, AudioClip clip) {
        // A null clip or source returns before Stop, so whatever was playing continues.
        if (clip == null || source == null) {
            return;
        }
        source.Stop();
        source.clip = clip;
        source.loop = false;
        source.Play();
    }
}
