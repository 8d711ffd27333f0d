/*
 * Declares a MonoBehaviour component that has no behaviour of its own.
 */
using UnityEngine;

public class FPSDestroyer : MonoBehaviour {
}
