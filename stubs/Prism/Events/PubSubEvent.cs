// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event carrying a payload of type TPayload. Publish calls every subscriber whose filter
    /// accepts the payload, synchronously, on the publishing thread, in subscription order.
    /// ThreadOption is accepted but not acted on: there is no UI dispatcher in this stand-in, so
    /// UIThread and BackgroundThread subscribers are called on the publishing thread too.
    /// keepSubscriberReferenceAlive is accepted too; subscribers are always held strongly until
    /// they unsubscribe.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private sealed class Subscriber
        {
            public Action<TPayload> Action;
            public Predicate<TPayload> Filter;
            public ThreadOption ThreadOption;
        }

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, filter);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption,
            bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption,
            bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            Subscriber subscriber = new Subscriber();
            subscriber.Action = action;
            subscriber.Filter = filter;
            subscriber.ThreadOption = threadOption;
            return AddSubscription(subscriber);
        }

        /// <summary>
        /// Calls the matching subscribers with the payload. A subscriber added or removed while
        /// publishing takes effect from the next Publish. Exceptions thrown by a subscriber reach
        /// the publisher and stop the remaining calls.
        /// </summary>
        public virtual void Publish(TPayload payload)
        {
            foreach (object item in GetSubscriptions())
            {
                Subscriber subscriber = (Subscriber)item;
                if (subscriber.Filter == null || subscriber.Filter(payload))
                {
                    subscriber.Action(payload);
                }
            }
        }

        /// <summary>
        /// Removes the first subscription made with this delegate (delegate equality).
        /// </summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            if (subscriber == null)
            {
                return;
            }

            RemoveFirstSubscription(item => ((Subscriber)item).Action == subscriber);
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            if (subscriber == null)
            {
                return false;
            }

            return ContainsSubscription(item => ((Subscriber)item).Action == subscriber);
        }
    }
}
