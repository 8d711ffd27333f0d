/// <summary>
/// Kinds of progress an achievement can count, named in OnProgressAdd events.
/// </summary>
public enum AchievementConditionTypes {
    BUY_ITEM_SHOP,
    DROP_STONE,
    GET_DAILY_BONUS,
    GET_MONEY,
    LOOK_FOR_BIRD,
    PEE_ON_TREE
}
