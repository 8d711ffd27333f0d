namespace ExEvent {
    /// <summary>
    /// Base of every event; Call hands the event to the handlers registered for its type.
    /// </summary>
    public abstract class BaseEvent {
        protected static void Call(BaseEvent e) {
            EventDispatcher.Instance.SendEvent(e);
        }
    }
}
