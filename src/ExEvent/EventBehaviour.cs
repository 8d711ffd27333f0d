/*
 * Connects methods tagged with ExEventHandler to EventDispatcher through reflection. Awake scans
 * the instance's runtime type and registers one handler per attribute, and OnDestroy scans again
 * and unregisters them, so each subscription lasts as long as the component. A subclass that
 * overrides Awake or OnDestroy must call the base method, or its handlers are never registered or
 * are left in place.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace ExEvent
{
	public class EventBehaviour : MonoBehaviour 
	{
		/// <summary>
		/// GetMethods on the derived type does not return private methods declared in a base class.
		/// A tagged handler therefore has to be declared on the concrete type, or be public or
		/// protected.
		/// </summary>
		private BindingFlags m_bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy;

	    protected void Unsubscribe(MethodInfo method, ExEventHandler[] attrs)
	    {
	        for (int i = 0; i < attrs.Length; i++)
	        {
	            EventDispatcher.Instance.UnregisterMessageHandler(attrs[i].Event, this, method);
	        }
	    }

	    /// <summary>
	    /// This overload reads the method's ExEventHandler attributes itself, for callers that
	    /// don't already have the attribute array.
	    /// </summary>
	    protected void Unsubscribe(MethodInfo mi)
	    {
	        var attrs = (ExEventHandler[])(mi.GetCustomAttributes(typeof(ExEventHandler), true));
	        for (int i = 0; i < attrs.Length; i++)
	        {
	            EventDispatcher.Instance.UnregisterMessageHandler(attrs[i].Event, this, mi);
	        }
	    }

	    protected virtual void Awake()
		{
		    MethodInfo[] methods = GetType().GetMethods(m_bindingFlags);
		    foreach (var mi in methods)
		    {
		        // Passing true also finds attributes on the base declarations of overridden
		        // methods. A method with several attributes is registered once for each event
		        // type.
		        var attrs = (ExEventHandler[])(mi.GetCustomAttributes(typeof(ExEventHandler), true));
		        if (attrs.Length > 0)
		        {
		            for (var i = 0; i < attrs.Length; i++)
		            {
		                 EventDispatcher.Instance.RegisterMessageHandler(attrs[i].Event, attrs[i].OnlyIfEnabled, this, mi);
		            }
		        }
		    }
		}

	    protected virtual void OnDestroy()
	    {
            // Unsubscribes all events in attributes
	        MethodInfo[] methods = GetType().GetMethods(m_bindingFlags);
	        foreach (var mi in methods)
	        {
	            var attrs = (ExEventHandler[]) (mi.GetCustomAttributes(typeof (ExEventHandler), true));
	            if (attrs.Length > 0)
	            {
	                for (var i = 0; i < attrs.Length; i++)
	                {
                        Unsubscribe(mi, attrs);
	                }
	            }
	        }
	    }
	}

    public class ExEventHandler : Attribute
    {
        public Type Event;
        public bool OnlyIfEnabled;
        public ExEventHandler(Type type, bool onlyIfEnabled = false)
        {
            Event = type;
            OnlyIfEnabled = onlyIfEnabled;
        }
    }
}
