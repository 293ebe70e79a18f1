/*
 * Groups a host's DNS name, IP address, netmask, gateway and DHCP setting, with addresses held as
 * System.Net IPAddress values.
 */
using System;
using System.Net;

namespace BelteTix.NIR.Controller.Common
{
    public class IpAddressInfo
    {
        public virtual String DnsHostName { get; set; }

        public virtual IPAddress IpAddress { get; set; }

        public virtual IPAddress NetMask { get; set; }

        public virtual IPAddress Gateway { get; set; }

        public virtual Boolean DhcpEnable { get; set; }
    }
}
