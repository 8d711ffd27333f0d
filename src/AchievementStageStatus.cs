/// <summary>
/// Where an achievement record stands; OnProgressAdd only moves it forward.
/// </summary>
public enum AchievementStageStatus {
    NotStarted,
    InProgress,
    Completed
}
