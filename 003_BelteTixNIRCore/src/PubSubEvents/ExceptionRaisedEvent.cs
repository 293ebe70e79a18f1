/*
 * Prism event carrying an exception and an optional view name. The view name stays null when the
 * publisher omits it.
 */
using System;
using Prism.Events;

namespace BelteTix.NIR.Core.PubSubEvents
{
    public class ExceptionRaisedEvent : PubSubEvent<ExceptionRaisedEventArgs>
    {

    }

    public class ExceptionRaisedEventArgs : EventArgs
    {
        public ExceptionRaisedEventArgs(Exception exception, string viewName = null)
        {
            Exception = exception;
            ViewName = viewName;
        }

        public Exception Exception { get; set; }

        public string ViewName { get; set; }
    }
}
