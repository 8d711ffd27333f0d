/// <summary>
/// A scene singleton with no members beyond those of Singleton.
/// </summary>
public class SaveController : Singleton<SaveController> {
}
