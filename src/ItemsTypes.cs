/// <summary>
/// Item kinds: SIMPLE, the zero default, or USEABLE.
/// </summary>
public enum ItemsTypes {
    SIMPLE,
    USEABLE
}
