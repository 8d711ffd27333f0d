/// <summary>
/// Kind of world box: a box opens on touch, a chest needs its key or a master key.
/// </summary>
public enum BoxTypes {
    Box,
    Chest
}
