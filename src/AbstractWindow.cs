using UnityEngine;

/// <summary>
/// A window on the open-window list: Show registers it and raises OnWindowShow, Hide raises
/// OnWindowHide and starts closing, and OnHide (after the close animation) takes it off the list.
/// </summary>
public abstract class AbstractWindow<T> : MonoBehaviour where T : AbstractWindow<T> {
    public static T Instance { get; set; }

    public AudioTypes openSound = AudioTypes.NONE;

    private bool registered;

    protected virtual void Awake() {
        Instance = (T)this;
    }

    public virtual void Show() {
        if (!this.registered) {
            this.registered = true;
            InterfaceController.instance.RegisterOpenedValue(gameObject, true);
        }
        UIEvents.OnWindowShow.Call(gameObject);
        if (this.openSound != AudioTypes.NONE) {
            SoundsController.instance.PlaySoundUI(this.openSound);
        }
        ContinueShow();
    }

    public virtual void Hide() {
        UIEvents.OnWindowHide.Call(gameObject);
    }

    public virtual void OnHide() {
        if (this.registered) {
            this.registered = false;
            InterfaceController.instance.RegisterOpenedValue(gameObject, false);
        }
    }

    protected abstract void ContinueShow();

    /// <summary>
    /// Closes at once, without the close animation.
    /// </summary>
    protected virtual void OnForceClose() {
        gameObject.SetActive(false);
        OnHide();
    }

    public virtual void OnEnable() {
    }

    public virtual void OnDisable() {
    }

    /// <summary>
    /// Going to the background closes an open window through the stack.
    /// </summary>
    public virtual void OnApplicationPause(bool pause) {
        if (pause && gameObject.activeInHierarchy) {
            OnForceClose();
        }
    }
}
