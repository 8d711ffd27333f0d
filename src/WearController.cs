/*
 * Tracks which wearables the player has bought and is wearing. The states are read lazily from the
 * database on first use and written back only when something has changed. Buy, PutOn and TakeOff
 * each allow a single step, and all three go through SetState, which keeps one worn item per slot
 * and raises OnWearChange. Nothing in this class calls Save, so the caller must.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the state of every wearable by guid (not owned, owned, worn), one worn item per slot, and
/// saves it under param 6112 as "guid=State;...".
/// </summary>
public class WearController : Singleton<WearController> {
    private const int WEAR_PARAM_ID = 6112;

    /// <summary>
    /// SetState ignores any guid with no entry here, and lookups skip null entries; when two
    /// entries share a guid, only the first one counts.
    /// </summary>
    public List<WearBehaviour> wears = new List<WearBehaviour>();

    /// <summary>
    /// Arguments are the guid, the old state and the new state, and the event fires after the new
    /// state is stored.
    /// </summary>
    public event Action<string, WearState, WearState> OnWearChange;

    /// <summary>
    /// This stays null until Load runs, and that null check is what makes Load run only once.
    /// </summary>
    private Dictionary<string, WearState> states;
    private DBParametrData data;
    private bool changed;

    protected override void Awake() {
        base.Awake();
        this.Load();
    }

    private void Load() {
        // GetState also calls Load, so a call that comes before Awake still sees the saved states.
        if (this.states != null) {
            return;
        }
        this.states = new Dictionary<string, WearState>();
        // The record is kept so that Save reuses it instead of making a new DBParametrData.
        this.data = Singleton<DBController>.Instance.GetParamData(WEAR_PARAM_ID);
        if (this.data == null || string.IsNullOrEmpty(this.data.StringValue)) {
            return;
        }
        // Malformed pairs are skipped, so "hat=Owned;;scarf" yields only hat. Numeric text such as
        // "2" also parses, and a repeated guid keeps its last value.
        foreach (string pair in this.data.StringValue.Split(';')) {
            string[] parts = pair.Split('=');
            WearState state;
            if (parts.Length == 2 && Enum.TryParse(parts[1], out state)) {
                this.states[parts[0]] = state;
            }
        }
    }

    public WearBehaviour GetWearBehaviour(string guid) {
        return this.wears.FirstOrDefault(wear => wear != null && wear.guid == guid);
    }

    public WearState GetState(string guid) {
        this.Load();
        WearState state;
        // An unknown guid reports NotOwned and is not added to the dictionary.
        return this.states.TryGetValue(guid, out state) ? state : WearState.NotOwned;
    }

    public List<WearBehaviour> GetUsedWears() {
        return this.wears.Where(wear => wear != null && this.GetState(wear.guid) == WearState.Used).ToList();
    }

    /// <summary>
    /// Putting an item on takes off the item worn in the same slot.
    /// </summary>
    public void SetState(string guid, WearState state) {
        WearBehaviour wear = this.GetWearBehaviour(guid);
        WearState old = this.GetState(guid);
        // Setting the current state again does nothing, and this is also what ends the recursion
        // below.
        if (wear == null || old == state) {
            return;
        }
        if (state == WearState.Used) {
            // Each displaced item goes through SetState on its own, so its event fires first. For
            // example, if hat A is worn on the head and B is put on, the events are (A, Used,
            // Owned) and then (B, Owned, Used).
            foreach (WearBehaviour other in this.GetUsedWears()) {
                if (other != wear && SlotOf(other) == SlotOf(wear)) {
                    this.SetState(other.guid, WearState.Owned);
                }
            }
        }
        this.states[guid] = state;
        this.changed = true;
        if (this.OnWearChange != null) {
            this.OnWearChange(guid, old, state);
        }
    }

    public void Buy(string guid) {
        // SetState itself allows any jump, such as NotOwned straight to Used, but these wrappers
        // allow only one step each.
        if (this.GetState(guid) == WearState.NotOwned) {
            this.SetState(guid, WearState.Owned);
        }
    }

    public void PutOn(string guid) {
        if (this.GetState(guid) == WearState.Owned) {
            this.SetState(guid, WearState.Used);
        }
    }

    public void TakeOff(string guid) {
        if (this.GetState(guid) == WearState.Used) {
            this.SetState(guid, WearState.Owned);
        }
    }

    public void Save() {
        if (!this.changed) {
            return;
        }
        if (this.data == null) {
            this.data = new DBParametrData(WEAR_PARAM_ID);
        }
        // Every stored state is written, e.g. "a=Owned;b=Used", in a form that Load parses back.
        this.data.StringValue = string.Join(";", this.states.Select(pair => pair.Key + "=" + pair.Value));
        Singleton<DBController>.Instance.AddObject(this.data);
        this.changed = false;
    }

    private static string SlotOf(WearBehaviour wear) {
        // When overrideSlot is false, slot must be non-null.
        return wear.overrideSlot ? wear.overridedSlot : wear.slot.slot;
    }
}
