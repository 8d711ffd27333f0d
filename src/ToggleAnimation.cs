using UnityEngine;

/// <summary>
/// A panel that a button opens and closes with two clips of a legacy Animation.
/// </summary>
public class ToggleAnimation : MonoBehaviour {
    public Animation anim;
    public string openClip = "Open";
    public string closeClip = "Close";

    private bool opened;

    public void Toggle() {
        this.opened = !this.opened;
        this.anim.Play(this.opened ? this.openClip : this.closeClip);
    }

    public void ForceClose() {
        if (!this.opened) {
            return;
        }
        this.opened = false;
        this.anim.Stop();
        this.anim.Play(this.closeClip);
    }
}
