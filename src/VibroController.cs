/*
 * A single static call that vibrates the handheld device through Unity.
 */
using UnityEngine;

public class VibroController {
    public static void Vibro() {
        Handheld.Vibrate();
    }
}
