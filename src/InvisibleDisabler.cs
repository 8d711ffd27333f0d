/*
 * Disables a Spine skeleton while its mesh renderer is off-screen and re-enables it at time scale
 * 1 when visible. On hiding, track 0 jumps to the end of its animation, and the skeleton is
 * optionally reinitialized. Start applies the hiding path when the object begins off-screen.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(SkeletonAnimation))]
public class InvisibleDisabler : MonoBehaviour
{
    public bool ReinitOnEnable = false;
    SkeletonAnimation skeletonAnimation;
    void Awake()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        if (!skeletonAnimation.GetComponent<MeshRenderer>().isVisible)
        {

            OnBecameInvisible();
        }
    }

    void OnBecameInvisible()
    {
        skeletonAnimation.enabled = false;
        if (skeletonAnimation.state != null && skeletonAnimation.state.GetCurrent(0) != null)
            skeletonAnimation.state.GetCurrent(0).trackTime = skeletonAnimation.state.GetCurrent(0).animation.Duration;
		if (ReinitOnEnable) {
			skeletonAnimation.Initialize (true);
		}
    }

    void OnBecameVisible()
    {
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.TimeScale = 1;
    }
}
