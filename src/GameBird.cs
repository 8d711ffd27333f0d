/*
 * Moves a sprite along a sine or cosine wave at one unit per second and turns it off when x leaves
 * -1 to 61. For birds, it also counts time on screen toward an achievement.
 */
using UnityEngine;

public class GameBird : MonoBehaviour {

    public float yOfsset;
    public bool negativeMove;
    public bool cosMove;

    public SpriteRenderer SpriteRenderer;

    Transform _transform;

    public Animator animator;
    public bool isBird;

    bool visible;
    float timeOfVisible;
    void Awake()
    {
        _transform = transform;
    }
    public void Update()
    {
        // The sprite moves left unless negativeMove is set. Height follows a wave of period 16 and
        // amplitude 0.5 around yOfsset; at x 4, the sine path gives yOfsset plus 0.5 and the
        // cosine path gives yOfsset.
        _transform.position = new Vector2(_transform.position.x + Time.deltaTime*(negativeMove ? 1: -1), cosMove ? GetCosPos(_transform.position.x) : GetSinPos(_transform.position.y));
        
        if(_transform.position.x < -1 || _transform.position.x > 61)
        {
            gameObject.SetActive(false);
        }

        if(visible)
        {
            // Time counts only while the player is above y 0. After 10 seconds, one progress point
            // is added and counting stops until the renderer leaves view and becomes visible
            // again.
            if(PlayerController.Instance.transform.position.y > 0)
            {
                timeOfVisible += Time.deltaTime;
                if(timeOfVisible > 10)
                {
                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.LOOK_FOR_BIRD, 1);
                    visible = false;
                    timeOfVisible = 0;
                }
            }
        }
    }

    float GetCosPos(float y)
    {
        return Mathf.Cos(_transform.position.x / 8f * Mathf.PI) / 2f + yOfsset;
    }

    float GetSinPos(float y)
    {
        return Mathf.Sin(_transform.position.x / 8f * Mathf.PI) / 2f + yOfsset;
    }

    public void OnBecameVisible()
    {
        if (!isBird)
            return;
        visible = true;
        timeOfVisible = 0;
    }

    public void OnBecameInvisible()
    {
        if (!isBird)
            return;
        visible = false;
        timeOfVisible = 0;
    }
}
