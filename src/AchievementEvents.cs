/*
 * Wraps achievement progress as an event: the static Call builds an OnProgressAdd from a condition
 * and an amount, then hands it to the inherited one-argument Call.
 */
using ExEvent;

public static class AchievementEvents {
    /// <summary>
    /// Raised when an achievement condition advances by value.
    /// </summary>
    public sealed class OnProgressAdd : BaseEvent {
        public AchievementConditionTypes type { get; private set; }
        public float value { get; private set; }

        public OnProgressAdd(AchievementConditionTypes type, float value) {
            this.type = type;
            this.value = value;
        }

        public static void Call(AchievementConditionTypes type, float value) {
            Call(new OnProgressAdd(type, value));
        }
    }
}
