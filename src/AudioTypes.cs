/// <summary>
/// Sound codes of the clip table; NONE (0) means no sound.
/// </summary>
public enum AudioTypes {
    NONE = 0,
    BUY,
    DEAD_CRYING,
    DEAD_SCREAMING,
    DOG_REACTION_1,
    DOG_REACTION_2,
    DOG_REACTION_3,
    DOG_REACTION_4,
    FULL_BAG,
    GET_REWARD,
    GOLD_GET,
    NEW_OBJECT_FIND,
    NEW_OBJECT_FLY,
    OBJECT_FIND,
    OBJECT_PLACE_BAG,
    POPUP_APPEAR,
    POPUP_DISAPPEAR,
    PORTAL_DETAIL_PLACE,
    ROCK_FALL,
    ROCK_START_FAll,
    SLEEP_OUT,
    SLUG_ATTACK,
    SLUG_AWAKE,
    SLUG_DIG,
    SLUG_MOVE,
    STICKER_CLOSE,
    STICKER_OPEN,
    SWIPE
}
