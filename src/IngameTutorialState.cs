/// <summary>
/// Tutorial progress, from NOT_STARTED through three stages to FINISHED.
/// </summary>
public enum IngameTutorialState {
    NOT_STARTED,
    STARTED,
    SECOND_STAGE,
    THIRD_STAGE,
    FINISHED
}
