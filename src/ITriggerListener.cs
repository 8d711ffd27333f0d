/// <summary>
/// Told by a trigger relay, with the trigger's name, when something enters or leaves it.
/// </summary>
public interface ITriggerListener {
    void Triggered(string name);

    void Detriggered(string name);
}
