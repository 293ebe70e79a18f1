// Stand-in for Prism.Core (Prism.Events), written from this project's callers.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false)
            => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

        public virtual void Publish() => InternalPublish();

        public virtual void Unsubscribe(Action subscriber) => RemoveFirst(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false)
            => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber) => RemoveFirst(subscriber);
    }
}
