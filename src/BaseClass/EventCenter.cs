/*
 * Holds one combined Action per event type in a static dictionary, which AddListener and
 * RemoveListener rebuild and Broadcast invokes.
 */
using System;
using System.Collections.Generic;

namespace BaseClass
{
    public enum EventType
    {
        Clear,
        FullAttackKill,
        GameUiTouchBegin,
        GameUiTouchEnd,
        GameUiTouchMove,
        ResurgenceResume,
    }

    /// <summary>
    /// Parameterless game events. A listener may remove itself during a broadcast.
    /// </summary>
    public static class EventCenter
    {
        private static readonly Dictionary<EventType, Action> _events = new Dictionary<EventType, Action>();

        public static void AddListener(EventType eventType, Action callBack)
        {
            // A missing key leaves old null, and null + callBack is callBack. Adding the same
            // callback twice makes it run twice.
            _events.TryGetValue(eventType, out var old);
            _events[eventType] = old + callBack;
        }

        public static void RemoveListener(EventType eventType, Action callBack)
        {
            if (_events.TryGetValue(eventType, out var old))
            {
                _events[eventType] = old - callBack;
            }
        }

        public static void Broadcast(EventType eventType)
        {
            if (_events.TryGetValue(eventType, out var callBack))
            {
                // The delegate is read before it runs, so a listener that removes itself changes
                // the stored entry but not this call's list.
                callBack?.Invoke();
            }
        }
    }
}
