/// <summary>
/// Member names are the Spine animation names of the dog's skeletons.
/// </summary>
public enum DogAnimations {
    None,
    Idle,
    IdleOfOf,
    IdleSmell,
    Pi,
    Pi_idle,
    Run,
    SlowRun,
    Scent,
    Dig,
    DigDown,
    JetPack,
    Death,
    DeathIdle,
    FearIdle,
    SleepIdle,
    EatIdle,
    FoodIsComing,
    FoodEnd
}
