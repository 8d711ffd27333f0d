/*
 * Shows the frame rate in a Text label, remeasured every frequency seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FpsController : MonoBehaviour
{
    private Text label;
    private string pattern;
    public float frequency = 0.5f;

    public float FramesPerSec
    {
        get;
        protected set;
    }

    void Awake()
    {
            label = GetComponent<Text>();
            // The label's initial text serves as the format pattern; FramesPerSec fills its first
            // format item.
            pattern = label.text;
    }

    void Start()
    {
        StartCoroutine(FPS());
    }

    IEnumerator FPS()
    {
        for (;;)
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Rate is frames over real elapsed time, so 30 frames in 0.5 seconds gives 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            FramesPerSec = frameCount / timeSpan;
            label.text = string.Format(pattern, FramesPerSec);
        }
    }
}
