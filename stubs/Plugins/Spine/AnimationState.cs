// Stand-in for the Spine runtime: the animation state (tracks of entries, Start/Complete/End events; no poses are applied).
using System;
using System.Collections.Generic;

namespace Spine {
    public class AnimationState {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        public AnimationState(SkeletonData data) {
            this.data = data;
            TimeScale = 1;
        }

        public float TimeScale { get; set; }

        public TrackEntry GetCurrent(int trackIndex) {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>
        /// Replaces the track's entry and its queue: End for the old entry, then Start for the new one.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
            var entry = new TrackEntry(trackIndex, FindAnimation(animationName), loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the entry after the track's last one. A delay of 0 or less counts from the end of
        /// the previous entry (for a loop, the end of its current loop); on an empty track the entry
        /// starts now and its time runs after the delay.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
            var entry = new TrackEntry(trackIndex, FindAnimation(animationName), loop);
            var last = GetCurrent(trackIndex);
            if (last == null) {
                SetCurrent(trackIndex, entry);
            } else {
                while (last.next != null)
                    last = last.next;
                last.next = entry;
                if (delay <= 0) {
                    float duration = last.animation.Duration;
                    if (duration > 0)
                        delay += last.Loop ? duration * (1 + (int) (last.trackTime / duration)) : Math.Max(duration, last.trackTime);
                    else
                        delay = last.trackTime;
                }
            }
            entry.delay = delay;
            return entry;
        }

        public void ClearTrack(int trackIndex) {
            var entry = GetCurrent(trackIndex);
            if (entry == null)
                return;
            tracks[trackIndex] = null;
            entry.next = null;
            Fire(End, entry);
        }

        /// <summary>
        /// Advances every track: Complete when a loop or a one-shot entry reaches its end, then the
        /// queued entry takes over once the current one has run its delay.
        /// </summary>
        public void Update(float delta) {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++) {
                var entry = tracks[i];
                if (entry == null)
                    continue;
                float d = delta;
                if (entry.delay > 0) {
                    entry.delay -= d;
                    if (entry.delay > 0)
                        continue;
                    d = -entry.delay;
                    entry.delay = 0;
                }
                float last = entry.lastTime;
                entry.trackTime += d;
                float time = entry.trackTime, duration = entry.animation.Duration;
                entry.lastTime = time;

                bool complete;
                if (duration <= 0)
                    complete = entry.Loop || last < 0;
                else if (entry.Loop)
                    complete = Math.Floor(time / duration) > Math.Floor(Math.Max(last, 0) / duration);
                else
                    complete = time >= duration && last < duration;
                if (complete)
                    Fire(Complete, entry);

                var next = entry.next;
                if (tracks[i] == entry && next != null && time >= next.delay) {
                    next.trackTime = time - next.delay;
                    next.delay = 0;
                    SetCurrent(i, next);
                }
            }
        }

        Animation FindAnimation(string animationName) {
            var animation = data.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return animation;
        }

        void SetCurrent(int trackIndex, TrackEntry entry) {
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            var old = tracks[trackIndex];
            tracks[trackIndex] = entry;
            if (old != null) {
                old.next = null;
                Fire(End, old);
            }
            Fire(Start, entry);
        }

        static void Fire(TrackEntryDelegate handler, TrackEntry entry) {
            if (handler != null)
                handler(entry);
        }
    }
}
