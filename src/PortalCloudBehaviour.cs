using UnityEngine;

namespace Assets.Scripts {
    /// <summary>
    /// The hint cloud over the portal; it stays up until every part is placed.
    /// </summary>
    public class PortalCloudBehaviour : MonoBehaviour {
        public void OnSetParts() {
            gameObject.SetActive(!PortalController.instance.AllPartsCollected());
        }
    }
}
