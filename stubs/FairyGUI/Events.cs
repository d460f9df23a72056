// Stand-in for FairyGUI's event system: EventDispatcher, EventListener, EventContext and the callback delegates.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);
    public delegate void PlayCompleteCallback();
    public delegate void GTweenCallback();
    public delegate void ListItemRenderer(int index, GObject item);

    public class EventContext
    {
        public EventDispatcher sender { get; internal set; }
        public object data;
        internal bool _stopsPropagation;

        public void StopPropagation()
        {
            _stopsPropagation = true;
        }
    }

    public class EventDispatcher
    {
        private Dictionary<string, EventListener> _listeners;

        internal EventListener GetListener(string type)
        {
            if (_listeners == null)
            {
                _listeners = new Dictionary<string, EventListener>();
            }
            if (!_listeners.TryGetValue(type, out EventListener listener))
            {
                listener = new EventListener(this);
                _listeners[type] = listener;
            }
            return listener;
        }

        public void RemoveEventListeners()
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (EventListener listener in _listeners.Values)
            {
                listener.Clear();
            }
        }
    }

    public class EventListener
    {
        private readonly EventDispatcher _owner;
        // Both callback shapes, each in the order it was added.
        private readonly List<Delegate> _callbacks = new List<Delegate>();

        internal EventListener(EventDispatcher owner)
        {
            _owner = owner;
        }

        // Adding a callback again moves it to the end, so it still runs once.
        public void Add(EventCallback0 callback)
        {
            _callbacks.Remove(callback);
            _callbacks.Add(callback);
        }

        public void Add(EventCallback1 callback)
        {
            _callbacks.Remove(callback);
            _callbacks.Add(callback);
        }

        public void Remove(EventCallback0 callback)
        {
            _callbacks.Remove(callback);
        }

        public void Remove(EventCallback1 callback)
        {
            _callbacks.Remove(callback);
        }

        internal void Clear()
        {
            _callbacks.Clear();
        }

        // Runs the listeners of this object only (no bubbling).
        public void Call()
        {
            // A new context is made on each call, with data left null. FairyGUI instead takes its
            // context from a pool and returns it once dispatch ends. So a context a callback keeps
            // afterwards stays unchanged in this stub, but may be reused in FairyGUI.
            Fire(new EventContext());
        }

        internal void Fire(EventContext context)
        {
            context.sender = _owner;
            // As in the library, the callbacks that take the context run before those that don't.
            Delegate[] callbacks = _callbacks.ToArray();
            foreach (Delegate callback in callbacks)
            {
                if (callback is EventCallback1 withContext)
                {
                    withContext(context);
                }
            }
            foreach (Delegate callback in callbacks)
            {
                if (callback is EventCallback0 plain)
                {
                    plain();
                }
            }
        }
    }
}
