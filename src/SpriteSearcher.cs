/*
 * Finds a sprite by exact name across several lists, returning the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SpriteSearcher {
    public static Sprite SearchIn(string name, List<Sprite>[] lists) {
        if (string.IsNullOrEmpty(name) || lists == null) {
            return null;
        }
        // Earlier lists win when names repeat; null lists and null sprites are skipped.
        foreach (List<Sprite> list in lists) {
            if (list == null) {
                continue;
            }
            foreach (Sprite sprite in list) {
                if (sprite != null && sprite.name == name) {
                    return sprite;
                }
            }
        }
        return null;
    }
}
