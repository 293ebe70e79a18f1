/*
 * Builds Castle DynamicProxy class proxies that add INotifyPropertyChanged and a marker interface
 * to a type. Only virtual members of that type can be intercepted. Each proxy gets its own
 * NotifyPropertyChangedInterceptor. The interceptor keeps the PropertyChanged subscribers, answers
 * the marker's TypeName with the proxied type's full name, and raises PropertyChanged after each
 * intercepted setter runs. The remaining helpers unwrap or detect proxies through ProxyUtil.
 */
using System;
using Castle.DynamicProxy;
using System.ComponentModel;

namespace BelteTix.NIR.Core.Proxy
{
    public static class DataBindingFactory
    {
        /// <summary>
        /// A single generator shared by every call, so proxy types generated for a class are cached
        /// and reused.
        /// </summary>
        static readonly ProxyGenerator ProxyGenerator = new ProxyGenerator();

        /// <summary>
        /// Lets code detect a proxy and recover the underlying type name.
        /// NHibernateDataBindingInterceptor.GetEntityName relies on this.
        /// </summary>
        public interface IMarkerInterface
        {
            string TypeName { get; }
        }

        public static T Create<T>()
        {
            return (T)Create(typeof(T));
        }

        /// <summary>
        /// Instantiates a new proxy through the type's parameterless constructor.
        /// </summary>
        public static object Create(Type type)
        {
            return ProxyGenerator.CreateClassProxy(type,
                new[] { typeof(INotifyPropertyChanged), typeof(IMarkerInterface) },
                new NotifyPropertyChangedInterceptor(type.FullName));
        }

        public static T CreateWithTarget<T>(object target)
        {
            return (T)CreateWithTarget(typeof(T), target);
        }

        /// <summary>
        /// Wraps an existing object. Intercepted calls go on to the target, and notifications use
        /// invocation.InvocationTarget as their sender.
        /// </summary>
        public static object CreateWithTarget(Type type, object target)
        {
            return ProxyGenerator.CreateClassProxyWithTarget(type,
                new[] { typeof(INotifyPropertyChanged), typeof(IMarkerInterface) },
                target,
                new NotifyPropertyChangedInterceptor(type.FullName));
        }

        public static object GetUnproxiedInstance(object instance)
        {
            return ProxyUtil.GetUnproxiedInstance(instance);
        }

        public static T GetUnproxiedInstance<T>(object instance) where T : class
        {
            return ProxyUtil.GetUnproxiedInstance(instance) as T;
        }

        public static bool IsProxy(object instance)
        {
            return ProxyUtil.IsProxy(instance);
        }

        [Serializable]
        public class NotifyPropertyChangedInterceptor : IInterceptor
        {
            readonly string _typeName;

            /// <summary>
            /// Starts as a no-op handler, so raising the event never meets a null delegate, even
            /// with no subscribers.
            /// </summary>
            private PropertyChangedEventHandler _subscribers = (s, e) => { };

            public NotifyPropertyChangedInterceptor(string typeName)
            {
                _typeName = typeName;
            }

            /// <summary>
            /// The order matters: marker and event-accessor calls are answered here and never reach
            /// the proxied class. Every other call proceeds.
            /// </summary>
            public void Intercept(IInvocation invocation)
            {
                // Intercept marker interface and return who we are
                if (invocation.Method.DeclaringType == typeof(IMarkerInterface))
                {
                    invocation.ReturnValue = _typeName;
                    return;
                }

                // Subscribe/Unsubscribe to PropertyChanged notifications
                if (invocation.Method.DeclaringType == typeof(INotifyPropertyChanged))
                {
                    // For add_PropertyChanged and remove_PropertyChanged, the single argument is
                    // the handler being attached or removed.
                    var propHandler = (PropertyChangedEventHandler)invocation.Arguments[0];
                    if (invocation.Method.Name.StartsWith("add_"))
                        _subscribers += propHandler;
                    else
                        _subscribers -= propHandler;
                    return;
                }

                // The real member runs first, so a setter that throws raises no notification.
                invocation.Proceed();

                // Notify on property sets
                if (invocation.Method.Name.StartsWith("set_"))
                {
                    // "set_Name" yields "Name". The event fires on every set, even when the value
                    // is unchanged.
                    var propertyName = invocation.Method.Name.Substring("set_".Length);
                    _subscribers(invocation.InvocationTarget, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
