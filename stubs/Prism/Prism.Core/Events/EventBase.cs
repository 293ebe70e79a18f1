// Stand-in for Prism.Core (Prism.Events), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    /// <summary>
    /// Holds the subscriptions of one event. A subscriber's target is held weakly (a static method
    /// strongly); collected subscribers are dropped at the next publish.
    /// PublisherThread handlers run at once, newest first; UIThread ones are always posted to the
    /// SynchronizationContext captured by the aggregator.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption)
        {
            if (threadOption == ThreadOption.UIThread && SynchronizationContext == null)
                throw new InvalidOperationException("A UIThread subscription needs an event aggregator made on a thread that has a SynchronizationContext.");
            // A null action fails in the Subscription constructor with a NullReferenceException
            // from action.Target; Prism rejects it with ArgumentNullException instead.
            var subscription = new Subscription(action, threadOption);
            subscription.Token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        protected void InternalPublish(params object[] arguments)
        {
            List<Subscription> current;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                current = _subscriptions.ToList();
            }
            // newest subscriptions first, as Prism does
            for (var i = current.Count - 1; i >= 0; i--)
            {
                var subscription = current[i];
                var action = subscription.GetDelegate();
                if (action == null)
                    continue;
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        SynchronizationContext.Post(_ => Invoke(action, arguments), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => Invoke(action, arguments));
                        break;
                    default:
                        Invoke(action, arguments);
                        break;
                }
            }
        }

        /// <summary>A handler's exception reaches the caller as thrown, not wrapped.</summary>
        private static void Invoke(Delegate action, object[] arguments)
        {
            try
            {
                action.DynamicInvoke(arguments);
            }
            catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        protected void RemoveFirst(Delegate action)
        {
            lock (_subscriptions)
            {
                var match = _subscriptions.FirstOrDefault(s => Equals(s.GetDelegate(), action));
                if (match != null)
                    _subscriptions.Remove(match);
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly System.Reflection.MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, ThreadOption threadOption)
            {
                ThreadOption = threadOption;
                if (action.Target == null)
                    _strong = action;
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
            }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken Token { get; set; }

            public bool IsAlive => _strong != null || _target.IsAlive;

            public Delegate GetDelegate()
            {
                if (_strong != null)
                    return _strong;
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
