using UnityEngine;

namespace Dog.Behaviors {
    /// <summary>
    /// When the dog enters the trigger and CanOpen allows it, sets triggerName on the animator once;
    /// the animation's events (e.g. Open, ChangeIcon) do the rest.
    /// </summary>
    public class SimpleAnimatorTrigger : MonoBehaviour {
        public Animator animator;
        public string triggerName = "Open";

        private bool opened;

        protected virtual bool CanOpen() {
            return true;
        }

        void OnTriggerEnter2D(Collider2D other) {
            if (this.opened || other.GetComponent<PlayerController>() == null || !CanOpen()) {
                return;
            }
            this.opened = true;
            this.animator.SetTrigger(this.triggerName);
        }
    }
}
