/*
 * Empty singleton component; its constructor, unlike the others, does not set Instance.
 */
using UnityEngine;

public class PlayerAnimationBehaviour : Singleton<PlayerAnimationBehaviour> {
    public PlayerAnimationBehaviour() {
    }
}
