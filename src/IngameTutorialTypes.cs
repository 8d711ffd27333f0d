/// <summary>
/// Names are the PlayerPrefs keys that mark a tutorial finished.
/// </summary>
public enum IngameTutorialTypes {
    MOVE,
    FIRST_COMICS,
    GO_TO_DIG_PLACE,
    FOOD,
    SLEEP,
    BAG,
    FEAR,
    STONE,
    TNT_MOVE,
    FIRST_STICKER
}
