// Stand-in for the Particle Designer plug-in for Unity: a particle emitter that draws nothing.
using UnityEngine;

namespace SeventyOneSquared {
    public class PDUnity : MonoBehaviour {
        public bool Running;

        public void reset() {
        }
    }
}
