using System;
using UnityEngine;

/// <summary>
/// Holds the serialised GUID of an item prefab.
/// </summary>
public class GuidForObject : MonoBehaviour {
    public string guid;

    private string parsedFrom;
    private Guid itemGuid;

    public Guid ItemGUID {
        get {
            if (this.parsedFrom != this.guid) {
                this.itemGuid = string.IsNullOrEmpty(this.guid) ? Guid.Empty : new Guid(this.guid);
                this.parsedFrom = this.guid;
            }
            return this.itemGuid;
        }
    }

    /// <summary>
    /// Always the canonical lower-case form, the same as ItemGUID.ToString(), since keys written
    /// with one are read back with the other.
    /// </summary>
    public string ItemGUIDString {
        get { return this.ItemGUID.ToString(); }
    }
}
