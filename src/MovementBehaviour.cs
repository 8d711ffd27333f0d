/*
 * Declares an empty component with no fields, state or behaviour.
 */
using UnityEngine;

public class MovementBehaviour : MonoBehaviour {
    public MovementBehaviour() {
    }
}
