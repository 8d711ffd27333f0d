/*
 * Plays a bird's movement clip on the legacy Animation component, mirrors the bird horizontally
 * and plays a separate state on BirdAnimator. DestroyMe removes the bird's whole GameObject, and
 * EnableImageAnim raises its sprite's sorting order.
 */
using UnityEngine;

public class BirdController : MonoBehaviour {

	/// <summary>
    /// The animation.
    /// </summary>
    public Animation animation;
    /// <summary>
    /// The bird animator.
    /// </summary>
    public Animator BirdAnimator;
    public SpriteRenderer spriteRenderer;

    public bool imageAnim;

    void OnFinish()
    {
        
    }
    /// <summary>
    /// Sets the animation.
    /// </summary>
    /// <param name="flip">If set to <c>true</c> flip.</param>
    /// <param name="name">Name.</param>
    /// <param name="birdAnim">Bird animation.</param>
    public void SetAnim(bool flip, string name, string birdAnim)
    {
        animation.Play(name);
        Vector3 tempScale = transform.localScale;
        // Taking Abs first means repeated calls do not compound: flip true keeps x positive and
        // false makes it negative, so a scale of 2 becomes -2.
        tempScale.x = Mathf.Abs(tempScale.x) * (flip ? 1 : -1);
            transform.localScale = tempScale;
        BirdAnimator.Play(birdAnim);

    }
    /// <summary>
    /// Sets the animation.
    /// </summary>
    /// <param name="birdAnim">Bird animation.</param>
    public void SetAnim(string birdAnim)
    {
        // This overload changes only the Animator state and leaves the legacy animation and facing
        // as they are.
        BirdAnimator.Play(birdAnim);
    }
    /// <summary>
    /// Destroies the me.
    /// </summary>
    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    public void EnableImageAnim()
    {
        // Puts the sprite at sorting order 1 within its layer.
        spriteRenderer.sortingOrder = 1;
    }
}
