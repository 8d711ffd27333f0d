/*
 * Holds a reference to a Canvas object and has no behaviour of its own.
 */
using UnityEngine;

public class QuestTrigger : MonoBehaviour
{
    public GameObject Canvas;
}
