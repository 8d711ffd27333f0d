/// <summary>
/// Enemy states from Sleep, the default, through AgressiveFollow.
/// </summary>
public enum EnemyState {
    Sleep,
    WakingUp,
    GoOut,
    GoToSleep,
    Follow,
    TestGo,
    FollowToCell,
    Bite,
    Dig,
    AgressiveFollow
}
