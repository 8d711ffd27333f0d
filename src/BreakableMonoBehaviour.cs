/*
 * Abstract base for map objects that other code can destroy by calling Break.
 */
using UnityEngine;

public abstract class BreakableMonoBehaviour:MonoBehaviour
{
    public abstract void Break();
}
