// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>
    /// Creates each event type on first request and returns that same instance afterwards.
    /// Safe to call from several threads.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly object _gate = new object();
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_gate)
            {
                EventBase existing;
                if (_events.TryGetValue(typeof(TEventType), out existing))
                {
                    return (TEventType)existing;
                }

                TEventType created = new TEventType();
                _events.Add(typeof(TEventType), created);
                return created;
            }
        }
    }
}
