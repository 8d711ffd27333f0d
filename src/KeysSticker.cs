using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The sticker that lists the collected keys, one KeyStickerElement a key. Keys added with a delay
/// stay hidden until the key's flight ends (TryShowKey).
/// </summary>
public class KeysSticker : MonoBehaviour {
    public KeyStickerElement elementPrefab;
    public Transform elementsParent;
    /// <summary>
    /// The opened part of the sticker with the key list.
    /// </summary>
    public GameObject keysPanel;

    private readonly List<KeyStickerElement> elements = new List<KeyStickerElement>();
    private readonly List<KeyStickerElement> waiting = new List<KeyStickerElement>();

    public void AddKey(KeyBehaviour key, bool delay) {
        if (key == null) {
            return;
        }
        string guid = key.ItemGUIDString;
        if (this.elements.Any(e => e != null && e.KeyGuid == guid)) {
            return;
        }
        KeyStickerElement element = Instantiate(this.elementPrefab, this.elementsParent);
        element.Init(key);
        element.gameObject.SetActive(!delay);
        this.elements.Add(element);
        if (delay) {
            this.waiting.Add(element);
        }
    }

    public void TryShowKey() {
        foreach (KeyStickerElement element in this.waiting) {
            if (element != null) {
                element.gameObject.SetActive(true);
            }
        }
        this.waiting.Clear();
    }

    public void RemoveKey(KeyBehaviour key) {
        string guid = key.ItemGUIDString;
        KeyStickerElement element = this.elements.FirstOrDefault(e => e != null && e.KeyGuid == guid);
        if (element == null) {
            return;
        }
        this.elements.Remove(element);
        this.waiting.Remove(element);
        element.Remove();
    }

    public void Toggle() {
        this.keysPanel.SetActive(!this.keysPanel.activeSelf);
    }

    public void ForceClose() {
        this.keysPanel.SetActive(false);
    }
}
