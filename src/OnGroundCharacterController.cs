using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.FSM {
    /// <summary>
    /// The character standing beside the portal; the portal sets its animation (e.g. "Happy").
    /// </summary>
    public class OnGroundCharacterController : MonoBehaviour {
        public SkeletonAnimation anim;
    }
}
