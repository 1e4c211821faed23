using System;
using System.Collections.Generic;
using UnityEngine;

namespace Observer
{
    public enum EventID
    {
        OnLost,
        OnBreak,
        OnUseItem
    }

    /// <summary>
    /// Holds the listeners of the scene. It is made with the first listener or event and goes with
    /// the scene, so the listeners of a destroyed scene are never called.
    /// </summary>
    public class EventDispatcher : MonoBehaviour
    {
        static EventDispatcher instance;
        Dictionary<EventID, Action<object>> listeners = new Dictionary<EventID, Action<object>>();

        public static EventDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
                }
                return instance;
            }
        }

        public void RegisterListener(EventID eventID, Action<object> callback)
        {
            listeners.TryGetValue(eventID, out Action<object> callbacks);
            listeners[eventID] = callbacks + callback;
        }

        /// <summary>
        /// Calls every callback of the event at once, in the order they registered.
        /// </summary>
        public void PostEvent(EventID eventID, object param)
        {
            if (listeners.TryGetValue(eventID, out Action<object> callbacks))
            {
                callbacks(param);
            }
        }
    }

    public static class EventDispatcherExtension
    {
        public static void RegisterListener(this MonoBehaviour listener, EventID eventID, Action<object> callback)
        {
            EventDispatcher.Instance.RegisterListener(eventID, callback);
        }

        public static void PostEvent(this MonoBehaviour sender, EventID eventID, object param = null)
        {
            EventDispatcher.Instance.PostEvent(eventID, param);
        }
    }
}
