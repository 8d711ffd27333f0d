using UnityEngine;

namespace ru.telvevex.edudog {
    /// <summary>
    /// Keeps a panel on its anchor in the current layout; called by hand after the canvas updates.
    /// </summary>
    public class PanelAnchorer : MonoBehaviour {
        public RectTransform panel;
        public RectTransform anchor;

        public void Update() {
            this.panel.position = this.anchor.position;
        }
    }
}
