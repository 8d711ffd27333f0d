/// <summary>
/// A single stop reason, Death, which is also the default.
/// </summary>
public enum DogStopReason {
    Death
}
