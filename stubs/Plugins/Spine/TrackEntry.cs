// Stand-in for the Spine runtime: an entry of an animation track (animation, loop, track time, delay).
namespace Spine {
    public class TrackEntry {
        public Animation animation;
        public float trackTime;
        internal float delay;
        internal float lastTime = -1;
        internal TrackEntry next;
        readonly int trackIndex;

        internal TrackEntry(int trackIndex, Animation animation, bool loop) {
            this.trackIndex = trackIndex;
            this.animation = animation;
            Loop = loop;
        }

        public int TrackIndex {
            get { return trackIndex; }
        }

        public Animation Animation {
            get { return animation; }
        }

        public bool Loop { get; set; }

        public float TrackTime {
            get { return trackTime; }
            set { trackTime = value; }
        }

        /// <summary>
        /// True once the track time reached the animation's length (for a loop: its first loop).
        /// </summary>
        public bool IsComplete {
            get { return trackTime >= animation.Duration; }
        }
    }
}
