/*
 * Destroys its own GameObject ten seconds after Start, through a coroutine that waits once.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyRocket : MonoBehaviour {

    void Start()
    {
        StartCoroutine(DestroyCoroutine());
    }

    IEnumerator DestroyCoroutine()
    {
        yield return new WaitForSeconds(10);
        Destroy(gameObject);
    }
}
