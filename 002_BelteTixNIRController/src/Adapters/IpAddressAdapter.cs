/*
 * Converts an IPv4 address to and from four consecutive bytes, in network order, starting at the
 * segment's Offset.
 */
using System;
using System.Linq;
using System.Net;

namespace BelteTix.NIR.Controller.Adapters
{
	public class IpAddressAdapter : AdapterBase
	{
		private IPropertyConfiguration _propertyConfiguration;

		public IpAddressAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(ArraySegment<byte> arraySegment)
		{
			return new IPAddress(new[]
			{
				arraySegment.Array[arraySegment.Offset],
				arraySegment.Array[arraySegment.Offset + 1],
				arraySegment.Array[arraySegment.Offset + 2],
				arraySegment.Array[arraySegment.Offset + 3]
			});
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			// GetAddressBytes returns four bytes for IPv4 but sixteen for IPv6, so the output
			// length follows the address family.
			return ((IPAddress) propertyValue).GetAddressBytes().ToArray();
		}
	}
}
