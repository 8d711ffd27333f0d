/*
 * Animates an integer display from a start value to an end value over one second of unscaled time,
 * so the count keeps moving even when the game's time scale is changed or zero.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CurrencyControllerEnumerator {
    public const float TIME_TO_UPDATE = 1f;

    public static IEnumerator Coroutine(int start, int end, Action<string> WriteValue, Action<int> actionOnYield = null) {
        float startTime = Time.unscaledTime;
        // Units per second; counting from 100 to 400 gives 300, so half a second in shows 250.
        float speed = (end - start) / TIME_TO_UPDATE;
        float endTime = startTime + TIME_TO_UPDATE;
        while (Time.unscaledTime < endTime) {
            float current = start + speed * (Time.unscaledTime - startTime);
            int rounded = Mathf.RoundToInt(current);
            WriteValue(rounded.ToString());
            if (actionOnYield != null) {
                actionOnYield(rounded);
            }
            yield return null;
        }
        // The loop ends before reaching the end value, so the exact end is written and reported
        // once more.
        WriteValue(Mathf.RoundToInt((float)end).ToString());
        if (actionOnYield != null) {
            actionOnYield(end);
        }
    }
}
