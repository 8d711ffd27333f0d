/*
 * Forwards Action calls to the linked item's OnCenterFlyAnimation.
 */
using UnityEngine;

public class ItemBehaviourAnimationTrigger : MonoBehaviour
{
    public ItemBehaviour itemBehaviour;
    public void Action()
    {
        itemBehaviour.OnCenterFlyAnimation();
    }
}
