/// <summary>
/// Names are used in resource paths and localisation keys.
/// </summary>
public enum FrameTutorialTypes {
    MOVE,
    PARAMS,
    PARAM_FOOD,
    PARAM_BAG,
    PARAM_ENERGY,
    PARAM_FEAR,
    PARAM_HEALTH,
    ITEMS,
    USEABLE_ITEMS,
    PORTAL,
    COLLECTIONS,
    ENEMIES,
    CHEST,
    DIG
}
