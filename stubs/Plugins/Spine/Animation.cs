// Stand-in for the Spine runtime: an animation of the skeleton data (a name and a length, no timelines).
using System;

namespace Spine {
    [Serializable]
    public class Animation {
        public string name;
        float duration;

        public Animation(string name, float duration) {
            this.name = name;
            this.duration = duration;
        }

        public string Name {
            get { return name; }
        }

        public float Duration {
            get { return duration; }
        }
    }
}
