// Stand-in for Prism.Core (Prism.Events), written from this project's callers.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => InternalSubscribe(action, threadOption);

        public virtual void Publish() => InternalPublish();
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        /// <summary>
        /// Unlike Prism, there is no keepSubscriberReferenceAlive or filter overload: instance
        /// subscribers are always held weakly.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => InternalSubscribe(action, threadOption);

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber) => RemoveFirst(subscriber);
    }
}
