/// <summary>
/// What the dog is doing; FREE is standing still and the default.
/// </summary>
public enum MovementState {
    FREE,
    Run,
    Climb,
    Dig,
    Fall
}
