/// <summary>
/// Objects that accept a change of health through AddHealth.
/// </summary>
public interface Healthable {
    void AddHealth(float value);
}
