using UnityEngine;

namespace ru.telvevex.edudog {
    /// <summary>
    /// The award screen of the shop popup; the popup only holds it.
    /// </summary>
    public class RollAwardScreen : MonoBehaviour {
    }
}
