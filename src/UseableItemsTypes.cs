/// <summary>
/// Lists the usable item kinds; NONE is zero and therefore the default value.
/// </summary>
public enum UseableItemsTypes {
    NONE,
    TNT
}
