/*
 * A serializable pair of slot names; WearController compares slot when a wear does not override
 * it.
 */
using System;

[Serializable]
public class WearSlot {
    public string slot;
    public string backSlot;
}
