// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>
    /// Base of every event kept by the event aggregator: a thread-safe list of subscriptions,
    /// each known by its SubscriptionToken.
    /// </summary>
    public abstract class EventBase
    {
        private readonly object _gate = new object();
        private readonly List<KeyValuePair<SubscriptionToken, object>> _subscriptions =
            new List<KeyValuePair<SubscriptionToken, object>>();

        /// <summary>
        /// Adds a subscription (whatever the derived event stores) and returns its new token.
        /// </summary>
        protected SubscriptionToken AddSubscription(object subscription)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException(nameof(subscription));
            }

            SubscriptionToken token = new SubscriptionToken();
            lock (_gate)
            {
                _subscriptions.Add(new KeyValuePair<SubscriptionToken, object>(token, subscription));
            }
            return token;
        }

        /// <summary>
        /// A copy of the current subscriptions, in subscription order, safe to walk while others
        /// subscribe or unsubscribe.
        /// </summary>
        protected object[] GetSubscriptions()
        {
            lock (_gate)
            {
                object[] copy = new object[_subscriptions.Count];
                for (int i = 0; i < _subscriptions.Count; i++)
                {
                    copy[i] = _subscriptions[i].Value;
                }
                return copy;
            }
        }

        /// <summary>
        /// Removes the first subscription that matches; returns whether one was removed.
        /// </summary>
        protected bool RemoveFirstSubscription(Predicate<object> match)
        {
            lock (_gate)
            {
                for (int i = 0; i < _subscriptions.Count; i++)
                {
                    if (match(_subscriptions[i].Value))
                    {
                        _subscriptions.RemoveAt(i);
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns whether any subscription matches.
        /// </summary>
        protected bool ContainsSubscription(Predicate<object> match)
        {
            lock (_gate)
            {
                foreach (KeyValuePair<SubscriptionToken, object> entry in _subscriptions)
                {
                    if (match(entry.Value))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Removes the subscription of this token; an unknown or null token is ignored.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            if (token == null)
            {
                return;
            }

            lock (_gate)
            {
                _subscriptions.RemoveAll(entry => ReferenceEquals(entry.Key, token));
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            if (token == null)
            {
                return false;
            }

            lock (_gate)
            {
                return _subscriptions.Exists(entry => ReferenceEquals(entry.Key, token));
            }
        }
    }
}
