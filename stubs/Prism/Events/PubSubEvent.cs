// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event carrying a payload of type TPayload. Publish calls every subscriber whose filter
    /// accepts the payload, synchronously, on the publishing thread, in subscription order: there
    /// is no UI dispatcher in this stand-in, so ThreadOption is accepted but not acted on, and
    /// subscribers are held until they unsubscribe.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private sealed class Subscriber
        {
            public Action<TPayload> Action;
            public Predicate<TPayload> Filter;
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, filter);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption,
            bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            return AddSubscription(new Subscriber { Action = action, Filter = filter });
        }

        public virtual void Publish(TPayload payload)
        {
            foreach (Subscriber subscriber in GetSubscriptions())
            {
                if (subscriber.Filter == null || subscriber.Filter(payload))
                {
                    subscriber.Action(payload);
                }
            }
        }
    }
}
