using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down the ad timer. When under one second is left, it refreshes the popup's ad slot.
/// </summary>
public class DonatPopapTimer : MonoBehaviour
{
    public Text timer;


    void OnEnable()
    {
        Update();
    }

    void Update()
    {
        TimeSpan timeSpan = CrystalController.Instance.GetCurrentADTimerSeconds();
        float sec = (int)timeSpan.TotalSeconds;
        if (sec < 1)
            DonatPopup.Instance.InitADSlot();

        // Hours are shown only when they are not zero, minutes also when hours show. For example,
        // 3725 s gives "1:02:05".
        int min = (int)sec / 60;
        if (min != 0) sec %= 60;
        int hours = min / 60;
        if (hours != 0) min %= 60;

        string secText = sec.ToString();
        string minText = min.ToString();
        if (secText.Length < 2) secText = "0" + secText;
        if (minText.Length < 2) minText = "0" + min;
        timer.text = (hours != 0 ? hours + ":" : string.Empty) + (min!=0 || hours!=0 ? minText +":" : string.Empty) + secText;
    }
}
