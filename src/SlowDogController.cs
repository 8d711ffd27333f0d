using UnityEngine;

/// <summary>
/// Slow mode: the dog runs slowly while food is empty or energy or health is at 10% or less.
/// </summary>
public class SlowDogController : MonoBehaviour {
    public static SlowDogController instance;

    private bool slow;

    public SlowDogController() {
        instance = this;
    }

    void Awake() {
        instance = this;
    }

    public static bool IsSlowDog() {
        return instance != null && instance.slow;
    }

    public void Check() {
        FoodController food = Singleton<FoodController>.Instance;
        EnergyController energy = Singleton<EnergyController>.Instance;
        HealthController health = Singleton<HealthController>.Instance;
        this.slow = (food != null && food.IsUnderBoundaryValue(true))
            || (energy != null && energy.IsUnderBoundaryValue())
            || (health != null && health.IsUnderBoundaryValue());
    }
}
