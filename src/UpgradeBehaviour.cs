/*
 * Returns the dog's level by forwarding to UpgradeWindowPanel.GetDogLevel.
 */
namespace ru.telvevex.edudog {
    public static class UpgradeBehaviour {
        public static int GetCurrentLevelOfDog() {
            return UpgradeWindowPanel.GetDogLevel();
        }
    }
}
