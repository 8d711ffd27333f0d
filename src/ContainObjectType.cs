/// <summary>
/// What a filled block holds until it is dug.
/// </summary>
public enum ContainObjectType {
    None,
    Item,
    Key,
    Box,
    Stone,
    Enemy
}
