/*
 * Keeps one kind of listener in a list guarded by a lock and fans calls out to them; each derived
 * agent implements its listener interface by wrapping every call in Notify.
 */
using System;
using System.Collections.Generic;

namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// Keeps the registered listeners of one kind of event and calls each of them.
    /// </summary>
    public abstract class EventAgentBase<TListener> where TListener : class
    {
        private readonly List<TListener> _listeners = new List<TListener>();

        public void Register(TListener listener)
        {
            lock (_listeners)
            {
                // A null listener or one already registered is ignored, so each listener is called
                // once per event.
                if (listener != null && !_listeners.Contains(listener)) _listeners.Add(listener);
            }
        }

        public void UnRegister(TListener listener)
        {
            lock (_listeners) _listeners.Remove(listener);
        }

        protected void Notify(Action<TListener> action)
        {
            TListener[] listeners;
            // Copies the list under the lock and calls listeners outside it, so a listener may
            // register or unregister during a call without disturbing the loop.
            lock (_listeners) listeners = _listeners.ToArray();
            foreach (var listener in listeners) action(listener);
        }
    }
}
