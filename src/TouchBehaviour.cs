/// <summary>
/// A single global switch, PRESSURE_TOUCH, off by default.
/// </summary>
public static class TouchBehaviour {
    public static bool PRESSURE_TOUCH = false;
}
