/*
 * Holds the host name and TCP/IP timeout used to reach the controller, and both can still be
 * changed after construction.
 */
namespace BelteTix.NIR.Controller
{
    public class Connection
    {
        public Connection(string hostName, int timeout)
        {
            HostName = hostName;
            TcpipTimeout = timeout;
        }

        public string HostName { get; set; }

        public int TcpipTimeout { get; set; }
    }
}
