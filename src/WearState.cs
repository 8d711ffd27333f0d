/// <summary>
/// Wearable stages; NotOwned is zero and is what WearController reports for unknown guids.
/// </summary>
public enum WearState {
    NotOwned,
    Owned,
    Used
}
