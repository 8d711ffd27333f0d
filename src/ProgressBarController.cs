/*
 * A timed progress bar. Enabling starts Timer when fillInside is set, FixedUpdate advances
 * currentProgress and sets the fill to progress over waitTime, and after waitTime seconds the
 * action event fires, the bar hides and an action is registered with VegetableAutoSleepController.
 * Sleep, death and application pause deactivate the object, and OnDisable stops the timer and
 * unsubscribes. A nonzero delayTimeSeconds keeps the bar transparent until the fill passes the
 * delay fraction.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour
{

    public GameObject progressBar;
    public CanvasGroup group;
    public Image progressBarImage;
    public bool isButtonProgressBar;
    public bool disableOnStart = true;
    public bool fillInside = true;
    public float waitTime = 1f;
    public UnityEvent action;
    public float delayTimeSeconds;
    public bool RegisterAction = true;
    public bool debug;

    private float currentProgress;

    void Start()
    {
        if (disableOnStart)
        {
            SetProgressBarActive(false);
        }
        // Each Start enlarges the local scale by 1.5 times.
        transform.localScale = transform.localScale * 1.5f;
    }

    void OnEnable()
    {
        if (fillInside)
            StartCoroutine(Timer());
        DeathContoller.onDeath += OnDeath;
        SleepController.OnSleep += InstanceOnOnSleep;

    }

    private void InstanceOnOnSleep()
    {
        gameObject.SetActive(false);
    }

    void OnDeath()
    {
        // Death reuses the pause handler, which deactivates the object.
        OnApplicationPause(true);
    }

    public void SetProgressBarActive(bool value)
    {
        progressBar.SetActive(value);

        if (delayTimeSeconds != 0)
        {
            // With a delay set, each show or hide resets alpha to 0, so the bar stays invisible
            // until the delay passes.
            group.alpha = 0;

        }
    }

    void OnDisable()
    {

        StopAllCoroutines();
        DeathContoller.onDeath -= OnDeath;
        SleepController.OnSleep -= InstanceOnOnSleep;
    }

    public void SetProgressBarValue(float val, float maxVal = -1)
    {

        if (delayTimeSeconds != 0)
            if (val > delayTimeSeconds / waitTime && group.alpha != 1)
                group.alpha += Mathf.Lerp(group.alpha, 1, 0.001f);

        if (maxVal != -1 && delayTimeSeconds != 0)
        {
            // The fill is shifted back by delay over maxVal. For example, delay 0.5, maxVal 1 and
            // progress 0.75 give a fill of 0.25.
            val -= delayTimeSeconds / maxVal;
        }
        progressBarImage.fillAmount = val;
    }

    void FixedUpdate()
    {
        if (fillInside)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
            currentProgress += Time.deltaTime;

            SetProgressBarValue(currentProgress / waitTime, waitTime);
        }
    }

    protected virtual void InvokeMethod()
    {
        action.Invoke();
    }

    public IEnumerator Timer()
    {
        // Resetting here means each enable restarts the fill from zero.
        currentProgress = 0;
        yield return new WaitForSeconds(waitTime);
        if (gameObject.activeInHierarchy)
        {
            InvokeMethod();
            SetProgressBarActive(false);
            if (RegisterAction)
                VegetableAutoSleepController.instance.RegisterAction(false);
        }
    }
    public void OnApplicationPause(bool pause)
    {
        // Any pause notification, true or false, deactivates the object.
        gameObject.SetActive(false);
    }
}
