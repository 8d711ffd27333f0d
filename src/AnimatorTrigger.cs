/*
 * Exposes a parameterless Action method that makes the assigned KeyStickerElement destroy itself
 * through DestroyMe.
 */
using UnityEngine;

public class AnimatorTrigger : MonoBehaviour {

	/// <summary>
    /// The element.
    /// </summary>
	public KeyStickerElement element;

	/// <summary>
    /// Do the Action.
    /// </summary>
    public void Action()
    {
        element.DestroyMe();
    }
}
