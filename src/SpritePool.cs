/*
 * Reuses SpriteRenderers. DisableObject deactivates a renderer, clears its sprite and parks it
 * under a shared SpritePool object. GetSprite returns a parked renderer or creates a new one, then
 * sets its color and sorting.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SpritePool {
    private static readonly Stack<SpriteRenderer> free = new Stack<SpriteRenderer>();
    private static Transform root;

    public static SpriteRenderer GetSprite(Color color, int sortingOrder, int sortingLayerID) {
        SpriteRenderer sr = null;
        // Pops past renderers destroyed while parked, which compare equal to null.
        while (sr == null && free.Count > 0) {
            sr = free.Pop();
        }
        if (sr == null) {
            sr = new GameObject("PooledSprite").AddComponent<SpriteRenderer>();
        }
        sr.color = color;
        sr.sortingLayerID = sortingLayerID;
        sr.sortingOrder = sortingOrder;
        // A reused renderer comes back inactive, with no sprite and under the pool root; a new one
        // is active and has no parent.
        return sr;
    }

    public static void DisableObject(SpriteRenderer sr) {
        if (sr == null) {
            return;
        }
        if (root == null) {
            root = new GameObject("SpritePool").transform;
        }
        sr.gameObject.SetActive(false);
        sr.sprite = null;
        sr.transform.SetParent(root);
        // The Contains check keeps a renderer released twice from being handed out twice.
        if (!free.Contains(sr)) {
            free.Push(sr);
        }
    }
}
