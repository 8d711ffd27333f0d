/*
 * Fixed numeric ids for the daily bonus time and two bonus items.
 */
namespace ru.telvevex.edudog {
    public enum SystemParams {
        LastDailyBonusTime = 6101,
        DailyBonus_Item1 = 6102,
        DailyBonus_Item2 = 6103
    }
}
