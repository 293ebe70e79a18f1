/*
 * Prism event whose ConnectionSettings payload carries a host name, a TCP/IP timeout and a
 * demo-mode flag.
 */
using Prism.Events;

namespace BelteTix.NIR.Core.PubSubEvents
{
    public class ControllerConnectionChangedEvent : PubSubEvent<ControllerConnectionChangedEvent.ConnectionSettings>
    {
        public class ConnectionSettings
        {
            /// <summary>
            /// Stores the values as given without validation. isDemoMode defaults to false when
            /// omitted.
            /// </summary>
            public ConnectionSettings(string hostName, int tcpipTimeout, bool isDemoMode = false)
            {
                HostName = hostName;
                TcpipTimeout = tcpipTimeout;
                IsDemoMode = isDemoMode;
            }

            public string HostName { get; set; }

            public int TcpipTimeout { get; set; }

            public bool IsDemoMode { get; set; }
        }
    }
}
