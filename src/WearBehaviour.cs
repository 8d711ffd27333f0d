using UnityEngine;

/// <summary>
/// A wearable item: where its attachment goes on the dog's skeleton in each state.
/// </summary>
public class WearBehaviour : MonoBehaviour {
    public string guid;
    public Sprite icon;
    public WearSlot slot = new WearSlot();

    public string attach;
    public bool haveBackSprite;
    public string backAttach;
    public string defaultSlotAttach;
    public bool overrideSlot;
    public string overridedSlot;
    public string[] disableIfUsing = new string[0];
    public bool disableEars;

    public bool enableOnDeath;
    public string deathAttachSlot;
    public bool enableOnJetpack;
    public string jetAttachSlot;
    public bool enableOnRevive;
    public string reviveSlot;
    public bool disableOnDig;
}
