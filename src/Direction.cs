/// <summary>
/// Four directions, with Undefined first as the zero default.
/// </summary>
public enum Direction {
    Undefined,
    Up,
    Down,
    Left,
    Right
}
