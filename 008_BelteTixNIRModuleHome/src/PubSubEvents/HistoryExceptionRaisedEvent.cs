using System;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.PubSubEvents
{
    /// <summary>
    /// Published to report an exception raised while reading or writing the run history.
    /// </summary>
    public class HistoryExceptionRaisedEvent : PubSubEvent<HistoryExceptionRaisedEventArgs>
    {
    }

    public class HistoryExceptionRaisedEventArgs : EventArgs
    {
        public HistoryExceptionRaisedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
