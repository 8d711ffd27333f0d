using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One key icon on the keys sticker. Its removal animation ends with an event that calls
/// DestroyMe (through AnimatorTrigger).
/// </summary>
public class KeyStickerElement : MonoBehaviour {
    public Image icon;
    public Animator animator;

    public string KeyGuid { get; private set; }

    public void Init(KeyBehaviour key) {
        this.KeyGuid = key.ItemGUIDString;
        this.icon.sprite = key.SpriteRenderer.sprite;
    }

    public void Remove() {
        if (this.animator != null && this.gameObject.activeInHierarchy) {
            this.animator.SetTrigger("Remove");
        } else {
            this.DestroyMe();
        }
    }

    public void DestroyMe() {
        Destroy(this.gameObject);
    }
}
