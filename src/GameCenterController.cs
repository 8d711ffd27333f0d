using System.Collections;
using System.Linq;
using UnityEngine;

namespace Helpers {
    /// <summary>
    /// Reports analytics events. There is no analytics back end, so the event goes to the log.
    /// </summary>
    public static class GameCenterController {
        public static void ReportEvent(string eventName, Hashtable parameters) {
            string values = parameters == null
                ? string.Empty
                : string.Join(", ", parameters.Keys.Cast<object>().OrderBy(key => key.ToString()).Select(key => key + "=" + parameters[key]));
            Debug.Log("Event " + eventName + " {" + values + "}");
        }
    }
}
