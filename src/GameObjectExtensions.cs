using UnityEngine;

public static class GameObjectExtensions {
    public static void SetSprite(this GameObject go, Sprite sprite) {
        go.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Depth-first search of the transform and its children by name; null when none matches.
    /// </summary>
    public static Transform Search(this Transform target, string name) {
        if (target.name == name) {
            return target;
        }
        for (int i = 0; i < target.childCount; i++) {
            Transform found = target.GetChild(i).Search(name);
            if (found != null) {
                return found;
            }
        }
        return null;
    }
}
