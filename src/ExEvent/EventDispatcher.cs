using System;
using System.Collections.Generic;
using System.Reflection;

namespace ExEvent {
    /// <summary>
    /// Keeps the handlers that EventBehaviour registers for each event type and delivers events to
    /// them. Created on first use, so behaviours may register before any scene object exists.
    /// </summary>
    public class EventDispatcher {
        private static EventDispatcher instance;

        public static EventDispatcher Instance {
            get {
                if (instance == null) {
                    instance = new EventDispatcher();
                }
                return instance;
            }
        }

        private class Handler {
            public bool onlyIfEnabled;
            public EventBehaviour target;
            public MethodInfo method;
        }

        private readonly Dictionary<Type, List<Handler>> handlers = new Dictionary<Type, List<Handler>>();

        public void RegisterMessageHandler(Type evt, bool onlyIfEnabled, EventBehaviour target, MethodInfo method) {
            List<Handler> list;
            if (!this.handlers.TryGetValue(evt, out list)) {
                list = new List<Handler>();
                this.handlers.Add(evt, list);
            }
            list.Add(new Handler { onlyIfEnabled = onlyIfEnabled, target = target, method = method });
        }

        /// <summary>
        /// Removes one matching registration; nothing happens when there is none left.
        /// </summary>
        public void UnregisterMessageHandler(Type evt, EventBehaviour target, MethodInfo method) {
            List<Handler> list;
            if (!this.handlers.TryGetValue(evt, out list)) {
                return;
            }
            int index = list.FindIndex(h => ReferenceEquals(h.target, target) && h.method == method);
            if (index >= 0) {
                list.RemoveAt(index);
            }
        }

        /// <summary>
        /// Calls every handler registered for the event's type or one of its base types, with the
        /// event as its only argument. Handlers of destroyed behaviours, and onlyIfEnabled handlers
        /// of inactive or disabled ones, are skipped.
        /// </summary>
        public void SendEvent(BaseEvent evt) {
            List<Handler> toCall = new List<Handler>();
            foreach (KeyValuePair<Type, List<Handler>> pair in this.handlers) {
                if (pair.Key.IsInstanceOfType(evt)) {
                    toCall.AddRange(pair.Value);
                }
            }
            foreach (Handler handler in toCall) {
                if (!handler.method.IsStatic && handler.target == null) {
                    continue;
                }
                if (handler.onlyIfEnabled && (handler.target == null || !handler.target.isActiveAndEnabled)) {
                    continue;
                }
                handler.method.Invoke(handler.method.IsStatic ? null : handler.target, new object[] { evt });
            }
        }
    }
}
