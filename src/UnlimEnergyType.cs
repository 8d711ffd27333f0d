/// <summary>
/// Three kinds, WEEK, MONTH and MAX; WEEK is zero.
/// </summary>
public enum UnlimEnergyType {
    WEEK,
    MONTH,
    MAX
}
