/*
 * Prism pub-sub event whose payload wraps a single Exception, which is set through the constructor
 * and can be replaced afterwards.
 */
using System;
using Prism.Events;

namespace BelteTix.NIR.ModuleConfig.PubSubEvents
{
    public class HistoryExceptionRaisedEvent : PubSubEvent<HistoryExceptionRaisedEventArgs>
    {
    }

    public class HistoryExceptionRaisedEventArgs : EventArgs
    {
        public HistoryExceptionRaisedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; set; }
    }
}
