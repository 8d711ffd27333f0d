/// <summary>
/// The game has one level. Records are always stored with level 0 and queried by this value, so it
/// stays 0.
/// </summary>
public static class LevelController {
    public static int currentLevel = 0;
}
