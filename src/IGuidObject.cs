using System;

/// <summary>
/// An object identified by a Guid, also exposed as a string.
/// </summary>
public interface IGuidObject {
    Guid ItemGUID { get; }

    string ItemGUIDString { get; }
}
