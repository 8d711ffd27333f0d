/*
 * Defines window show and hide events that carry the window's GameObject. Each static Call wraps
 * the GameObject in a new event and passes it to the Call overload that takes the event instance.
 */
using UnityEngine;
using ExEvent;

public class UIEvents : MonoBehaviour {
    public sealed class OnWindowShow : BaseEvent
    {
        public GameObject type { get; private set; }

        public OnWindowShow(GameObject type)
        {
            this.type = type;
        }

        public static void Call(GameObject window)
        {
            Call(new OnWindowShow(window));
        }
    }

    public sealed class OnWindowHide : BaseEvent
    {
        public GameObject type { get; private set; }

        public OnWindowHide(GameObject type)
        {
            this.type = type;
        }

        public static void Call(GameObject window)
        {
            Call(new OnWindowHide(window));
        }
    }
}
