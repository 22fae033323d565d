// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    /// <summary>
    /// Base of every event kept by the event aggregator: its subscriptions, each known by its
    /// SubscriptionToken.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, object>> _subscriptions = new List<KeyValuePair<SubscriptionToken, object>>();

        protected SubscriptionToken AddSubscription(object subscription)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions) _subscriptions.Add(new KeyValuePair<SubscriptionToken, object>(token, subscription));
            return token;
        }

        /// <summary>
        /// A copy of the subscriptions in subscription order.
        /// </summary>
        protected object[] GetSubscriptions()
        {
            lock (_subscriptions) return _subscriptions.Select(s => s.Value).ToArray();
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Key == token);
        }
    }
}
