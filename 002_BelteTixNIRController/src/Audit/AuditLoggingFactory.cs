/*
 * Builds Castle class proxies whose interceptor watches controller calls for active alarms and for
 * audited value changes. The generation hook decides, when the proxy type is built, which methods
 * pass through the interceptor, and its MethodConfigs table, keyed by method name, picks which of
 * those calls are audited. For an audited call the interceptor caches the value read or written
 * under a per-property key, and a later write is compared with that cached value, with differences
 * handed to AuditLogFormatMsg. A write is therefore logged only after an earlier read or write of
 * the same key has left a non-null value in the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using KellermanSoftware.CompareNetObjects;
using Castle.DynamicProxy;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.Core.Logs;
using NLog;

namespace BelteTix.NIR.Controller.Audit
{
    public static class AuditLoggingFactory
    {
        /// <summary>
        /// One shared generator lets Castle cache generated proxy types across calls, which is why
        /// the hook's equality below matters.
        /// </summary>
        private static readonly ProxyGenerator ProxyGenerator = new ProxyGenerator();

        public static T Create<T>()
        {
            return (T)Create(typeof(T));
        }

        /// <summary>
        /// With no hook given, the interceptor is built with a null hook.
        /// </summary>
        private static object Create(Type type, AuditLogNirGenerationHook generationHook = null)
        {
            return ProxyGenerator.CreateClassProxy(type, new AuditLoggingInterceptor(generationHook));
        }

        public static T CreateWithTarget<T>(object target, Action alarmCallback)
        {
            return (T)CreateWithTarget(typeof(T), target, Array.Empty<object>(), alarmCallback);
        }

        public static T CreateWithTarget<T>(object target, object[] constructorArguments, Action alarmCallback)
        {
            return (T)CreateWithTarget(typeof(T), target, constructorArguments, alarmCallback);
        }

        /// <summary>
        /// The target receives the forwarded calls while the proxy type is derived from type and
        /// built with constructorArguments, so they must match a constructor of that type.
        /// </summary>
        private static object CreateWithTarget(Type type, object target, object[] constructorArguments, Action alarmCallback)
        {
            var hook = new AuditLogNirGenerationHook();

            // Castle receives its own hook instance in the options; since all hooks compare equal
            // and each fills the same table, proxies made here share one cached proxy type.
            var options = new ProxyGenerationOptions(new AuditLogNirGenerationHook());

            return ProxyGenerator.CreateClassProxyWithTarget(type, target, options, constructorArguments, new AuditLoggingInterceptor(hook, alarmCallback));
        }

        [Serializable]
        public class AuditLoggingInterceptor : IInterceptor
        {
            #region Fields

            private readonly AuditLogNirGenerationHook _generationHook;
            private readonly Action _alarmActiveCallback;
            /// <summary>
            /// Last seen value per audit key, shared by every call through this interceptor; reads
            /// and writes of the same AuditType use the same key, so a read sets the baseline that
            /// the next write is compared with.
            /// </summary>
            private readonly ConcurrentDictionary<string, object> _currentValues = new ConcurrentDictionary<string, object>();

            private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

            #endregion Fields

            #region Constructors

            public AuditLoggingInterceptor(AuditLogNirGenerationHook generationHook, Action alarmActiveCallback = null)
            {
                _generationHook = generationHook;
                _alarmActiveCallback = alarmActiveCallback;
            }

            #endregion Constructors

            #region Public Methods

            public void Intercept(IInvocation invocation)
            {
                // Exceptions from the target call itself propagate to the caller; only the alarm
                // and audit work that follows is wrapped in the try.
                invocation.Proceed();

                try
                {
                    //check to see if return type has an alarm associated with it
                    if (invocation.ReturnValue is IAlarmMonitor alarmedObject && alarmedObject.HasAlarm)
                    {
                        Log.Debug("Active alarm detected from {0}", alarmedObject.GetType());
                        _alarmActiveCallback?.Invoke();
                    }

                    //check to see if audit logging should be performed for this method
                    if (_generationHook.MethodConfigs.TryGetValue(invocation.Method.Name, out IAuditLogMethodConfig config))
                    {
                        // Did we change value?
                        CheckForDifference(invocation, config);
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the alarm callback or the audit comparison, including the
                    // exception thrown for an unknown accessor, are only logged at Debug level and
                    // never reach the caller.
                    Log.Debug(ex, "Unable to intercept value.");
                }
            }

            private void CheckForDifference(IInvocation invocation, IAuditLogMethodConfig config)
            {
                object newValue;

                // A read audits what the method returned, a write audits the argument at ArgIndex,
                // such as argument 1, the ProductData, of UpdateProductAt.
                switch (config.AccessorMethod)
                {
                    case AccessorMethod.Read:
                        newValue = invocation.ReturnValue;
                        break;
                    case AccessorMethod.Write:
                        newValue = invocation.Arguments[config.ArgIndex];
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                var key = config.PropertyName;
                // For indexed methods the argument at ArrayIndex is added to the key, so
                // UpdateProductAt(3, data) and ReadProductAt(3) both use "Product_3" while product
                // 4 keeps its own baseline.
                if (config.ArrayIndex >= 0)
                {
                    var arrayIndex = invocation.Arguments[config.ArrayIndex];
                    key = $"{config.PropertyName}_{arrayIndex}";
                }


                // The old value is fetched before AddOrUpdate overwrites it; for a key seen for
                // the first time it stays null and CheckForDiff logs nothing.
                _currentValues.TryGetValue(key, out var oldValue);

                // The cache holds the DeepClone result rather than the reference passed in or
                // returned, and that stored result is what the next call for this key receives as
                // its old value.
                var newValueClone = newValue.DeepClone();

                _currentValues.AddOrUpdate(key, newValueClone, (k, o) => newValueClone);

                // Called for reads too, so that reads still refresh the cache; CheckForDiff itself
                // returns early for them.
                config.CheckForDiff(invocation.Arguments, oldValue, newValue);
            }

            #endregion Public Methods
        }

    }

    public class AuditLogNirGenerationHook : IProxyGenerationHook
    {
        #region  Public Properties
        private readonly ConcurrentDictionary<string, IAuditLogMethodConfig> _methodConfigs =
            new ConcurrentDictionary<string, IAuditLogMethodConfig>();
        /// <summary>
        /// Filled once in the constructor and afterwards only read by the interceptor to find an
        /// audit config for the called method's name.
        /// </summary>
        public ConcurrentDictionary<string, IAuditLogMethodConfig> MethodConfigs => _methodConfigs;

        #endregion

        #region Fields

        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        #endregion Fields

        #region Constructors

        public AuditLogNirGenerationHook()
        {
            PopulateClassificationDictionary();
        }

        #endregion Constructors

        #region Public Methods

        public void MethodsInspected()
        {
        }

        /// <summary>
        /// Non-virtual members cannot be overridden by the class proxy, so Castle reports them here
        /// and they are only traced.
        /// </summary>
        public void NonProxyableMemberNotification(Type type, System.Reflection.MemberInfo memberInfo)
        {
            Log.Trace($"Did not intercept non-virtual member {memberInfo.Name}");
        }

        /// <summary>
        /// Only types implementing INirControllerContext are intercepted, and then every member not
        /// declared by object: a member left out would run on the proxy's own base instance instead
        /// of the target. The table only selects what is audited.
        /// </summary>
        public bool ShouldInterceptMethod(Type type, System.Reflection.MethodInfo methodInfo)
        {
            if (!type.GetInterfaces().Contains(typeof(INirControllerContext)))
            {
                return false;
            }

            return methodInfo.DeclaringType != typeof(object);
        }
        /// <summary>
        /// Castle uses hook equality when caching proxy types; every hook selects the same
        /// methods, so all hooks are equal and share one cached proxy type.
        /// </summary>
        public override bool Equals(object obj) => obj is AuditLogNirGenerationHook;
        public override int GetHashCode() => typeof(AuditLogNirGenerationHook).GetHashCode();

        #endregion Public Methods

        #region Private Methods


        /// <summary>
        /// Each entry pairs an INirControllerContext member with how its value is taken and how it
        /// is classified; property getters and setters are listed separately because their accessor
        /// methods have distinct names, such as get_ControllerClock and set_ControllerClock.
        /// </summary>
        private void PopulateClassificationDictionary()
        {
            var configs = new List<AuditLogMethodConfig> {
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.GetSpcData()), AccessorMethod.Read, LogClassification.General, AuditObjectType.LiveReadings),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.GetSpcActualData()), AccessorMethod.Read, LogClassification.General, AuditObjectType.LiveReadings),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.GetCurrentTally()), AccessorMethod.Read, LogClassification.General, AuditObjectType.LiveReadings),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.GetSampleTally()), AccessorMethod.Read, LogClassification.General, AuditObjectType.LiveReadings),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.ReadSensorAt(0, 1)), AccessorMethod.Read, LogClassification.General, AuditObjectType.LiveReadings, 0, 0),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.ReadProductAt(0)), AccessorMethod.Read, LogClassification.Product, AuditObjectType.Product, 0, 0),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.UpdateProductAt(0, new ProductData())), AccessorMethod.Write, LogClassification.Product, AuditObjectType.Product, 1, 0),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.ReadSystemVariables()), AccessorMethod.Read, LogClassification.General, AuditObjectType.SysVariables),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.WriteSystemVariables(new SystemVariables())), AccessorMethod.Write, LogClassification.General, AuditObjectType.SysVariables),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.ReadAutoShiftData()), AccessorMethod.Read, LogClassification.General, AuditObjectType.AutoShift),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetMethod(x => x.WriteAutoShiftData(new AutoShiftData())), AccessorMethod.Write, LogClassification.General, AuditObjectType.AutoShift),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.ControllerClock).GetGetMethod(), AccessorMethod.Read, LogClassification.General, AuditObjectType.Clock),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.ControllerClock).GetSetMethod(), AccessorMethod.Write, LogClassification.General, AuditObjectType.Clock),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.OptionalLabel1Settings).GetGetMethod(), AccessorMethod.Read, LogClassification.General, AuditObjectType.OptionalLabels1),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.OptionalLabel1Settings).GetSetMethod(), AccessorMethod.Write, LogClassification.General, AuditObjectType.OptionalLabels1),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.OptionalLabel2Settings).GetGetMethod(), AccessorMethod.Read, LogClassification.General, AuditObjectType.OptionalLabels2),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.OptionalLabel2Settings).GetSetMethod(), AccessorMethod.Write, LogClassification.General, AuditObjectType.OptionalLabels2),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.OptionalLabel3Settings).GetGetMethod(), AccessorMethod.Read, LogClassification.General, AuditObjectType.OptionalLabels3),
                new AuditLogMethodConfig(ReflectOn<INirControllerContext>.GetProperty(x => x.OptionalLabel3Settings).GetSetMethod(), AccessorMethod.Write, LogClassification.General, AuditObjectType.OptionalLabels3)
            };

            foreach (var auditLogMethodConfig in configs)
            {
                // Keyed by method name alone, so overloads share one entry and TryAdd keeps the
                // first config added for a name.
                MethodConfigs.TryAdd(auditLogMethodConfig.Method.Name, auditLogMethodConfig);
            }
        }

        #endregion Private Methods
    }

    public class AuditLogMethodConfig : IAuditLogMethodConfig
    {
        #region Constructors

        /// <summary>
        /// argIndex is read only for writes and defaults to the first argument; arrayIndex -1 means
        /// the key is just the AuditType name with no per-index suffix.
        /// </summary>
        public AuditLogMethodConfig(System.Reflection.MethodInfo method, AccessorMethod accessorMethod, LogClassification logClassification, AuditObjectType auditType, int argIndex = 0, int arrayIndex = -1)
        {
            Method = method;
            AccessorMethod = accessorMethod;
            LogClassification = logClassification;
            AuditType = auditType;
            ArgIndex = argIndex;
            ArrayIndex = arrayIndex;
        }

        #endregion Constructors

        #region  Public Properties

        public System.Reflection.MethodInfo Method { get; set; }
        public int ArgIndex { get; set; }
        public int ArrayIndex { get; set; }
        public LogClassification LogClassification { get; set; }
        public AuditObjectType AuditType { get; }
        public AccessorMethod AccessorMethod { get; set; }

        /// <summary>
        /// Derived from AuditType, so a getter and setter configured with the same AuditType, such
        /// as Clock, read and write one shared cache entry.
        /// </summary>
        public string PropertyName => AuditType.ToString();
        #endregion

        #region Public Methods


        public void CheckForDiff(object[] invocationArgs, object oldValue, object newValue)
        {
            // Only writes with both a cached baseline and a non-null new value are compared; reads
            // merely refresh the cache in CheckForDifference.
            if (newValue == null || oldValue == null || AccessorMethod == AccessorMethod.Read)
            {
                //invalid value found do not log
                return;
            }


            // Comparison stops after 25 differences, and the two host status byte types and the
            // matching SystemVariables members are ignored, so changes in them alone never produce
            // an audit entry.
            var differences = new CompareLogic(new ComparisonConfig
            {
                MaxDifferences = 25,
                ClassTypesToIgnore = { typeof(HostStatusByte1), typeof(HostStatusByte2) },
                MembersToIgnore = { "SystemVariables.HostStatusByte1", "SystemVariables.HostStatusByte2" }
            })
            .Compare(oldValue, newValue);

            // invocationArgs is passed on with the differences so the formatted entry can draw on
            // the call's own arguments.
            if (!differences.AreEqual)
            {
                AuditLogFormatMsg.LogDifferences(this, differences, invocationArgs);
            }
        }

        #endregion
    }
}
