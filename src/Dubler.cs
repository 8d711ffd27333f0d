/*
 * Copies the anchored position and scale of targetTransform onto its own RectTransform every
 * frame; when cloneActiveState is true, it also copies the target's active state.
 */
using UnityEngine;

public class Dubler : MonoBehaviour
{
    /// <summary>
    /// This public field hides Component.transform, so it refers to whichever RectTransform is
    /// assigned in the inspector.
    /// </summary>
    public RectTransform transform;
    public Camera cam;
    public RectTransform targetTransform;
    public Canvas targetCam;
    public bool cloneActiveState;

    // Update is called once per frame
    void Update()
    {
        // When cloneActiveState is false, an inactive target is not followed, so the copy keeps
        // its last position and scale.
        if (cloneActiveState == false && targetTransform.gameObject.activeInHierarchy == false)
            return;
        transform.anchoredPosition = targetTransform.anchoredPosition;
        transform.localScale = targetTransform.localScale;
        
        if (cloneActiveState)
            if (transform.gameObject.activeInHierarchy != targetTransform.gameObject.activeInHierarchy)
            {
                transform.gameObject.SetActive(targetTransform.gameObject.activeInHierarchy);
            }
    }
}
