using UnityEngine;

/// <summary>
/// Feeds the dog by itself: once a second, while the dog is alive and food is below the threshold,
/// it buys a portion for gold. It stops when the dog dies and resumes after the revival.
/// </summary>
public class AutoEatController : Singleton<AutoEatController> {
    public bool autoEatEnabled = true;
    /// <summary>
    /// Food fraction (0..1) under which the dog eats.
    /// </summary>
    public float threshold = 0.15f;
    /// <summary>
    /// Percent of the maximum food one portion gives.
    /// </summary>
    public float portionPercent = 50f;
    public int price = 10;
    public float checkInterval = 1f;

    private float nextCheck;

    void Update() {
        if (!this.autoEatEnabled || Time.time < this.nextCheck) {
            return;
        }
        this.nextCheck = Time.time + this.checkInterval;
        // Nothing is eaten while the dog is dead; eating resumes after the revival.
        if (!Singleton<DeathContoller>.Instance.IsAlive) {
            return;
        }
        FoodController food = Singleton<FoodController>.Instance;
        if (food.Bar.Value >= this.threshold || !Singleton<MoneyController>.Instance.CanBuy(this.price)) {
            return;
        }
        Singleton<MoneyController>.Instance.Buy(this.price);
        food.AddFood(food.Upgrader.GetMaxValue() * this.portionPercent / 100f);
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnAutoEat();
        }
    }

    /// <summary>
    /// Drops the check that was due, so no portion is bought as the dog dies.
    /// </summary>
    public void OnDeath() {
        this.nextCheck = Time.time + this.checkInterval;
    }
}
