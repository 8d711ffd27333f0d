/// <summary>
/// Three kinds, DONAT, ENERGY and ACTION; DONAT is zero.
/// </summary>
public enum DonatType {
    DONAT,
    ENERGY,
    ACTION
}
