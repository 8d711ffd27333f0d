/*
 * Fades a group of sprite pieces out after they appear. Enabling the object starts a coroutine
 * that waits three seconds, then lowers the alpha of every renderer in partSr from 1 to 0. The
 * object is destroyed only when the application is paused, not when the fade ends.
 */
using UnityEngine;
using System.Collections;

public class DropStonePartsBehaviour : MonoBehaviour {

    public SpriteRenderer[] partSr;
    IEnumerator Fade()
    {
        yield return new WaitForSeconds(3);
        // time adds Time.deltaTime after each fixed-update wait, so the fade lasts about one
        // second; at time 0.25 the alpha is 0.75. The colour is white, so any tint on the
        // renderers is replaced.
        var time = 0f;
        var color = Color.white;
        while (true)
        {
            if (time > 1)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
            color.a = Mathf.Lerp(1f, 0f, time);
            foreach (var sr in partSr)
            {
                sr.color = color;
            }
            time += Time.deltaTime;
        }

    }
    void OnEnable()
    {
        StartCoroutine(Fade());
    }
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }
    }
}
