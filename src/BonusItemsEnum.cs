namespace ru.telvevex.edudog {
    /// <summary>
    /// Kinds of daily bonus reward; the value is the candidate index DailyBonusController picks.
    /// </summary>
    public enum BonusItemsEnum {
        Gold = 0
    }
}
