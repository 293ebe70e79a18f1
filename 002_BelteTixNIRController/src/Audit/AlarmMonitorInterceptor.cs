/*
 * Castle DynamicProxy interceptor that lets each intercepted call run, then invokes the supplied
 * callback when the returned value is an IAlarmMonitor reporting an active alarm.
 */
using System;
using BelteTix.NIR.Controller.Common;
using Castle.DynamicProxy;

namespace BelteTix.NIR.Controller.Audit
{
    public class AlarmMonitorInterceptor : IInterceptor
    {
        private readonly Action _alarmActiveCallback;

        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        
        public AlarmMonitorInterceptor(Action alarmActiveCallback)
        {
            _alarmActiveCallback = alarmActiveCallback;
        }

        
        public void Intercept(IInvocation invocation)
        {
            // Proceed runs first because ReturnValue is only set once the target call has
            // returned; a null callback is skipped.
            invocation.Proceed();
            //check to see if return type has an alarm associated with it
            if (invocation.ReturnValue is IAlarmMonitor alarmedObject && alarmedObject.HasAlarm)
            {
                Log.Debug("Active alarm detected from {0}", alarmedObject.GetType());
                _alarmActiveCallback?.Invoke();
            }           
        }
    }
}
