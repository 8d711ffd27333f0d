/// <summary>
/// Shelf states: Empty as the default, then Collecting and Completed.
/// </summary>
public enum ShelfStates {
    Empty,
    Collecting,
    Completed
}
