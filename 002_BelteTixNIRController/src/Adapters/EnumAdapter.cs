/*
 * Maps an enum property to one byte that holds its numeric value, and uses the configured Type to
 * rebuild the enum on read.
 */
using System;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class EnumAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public EnumAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			var value = System.Convert.ToInt16(arraySegment.Array[arraySegment.Offset]);
			// Enum.Parse accepts a numeric string even when no member has that value.
			return Enum.Parse(_propertyConfiguration.Type, value.ToString());
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			return new[] { (byte)(int)propertyValue };
		}
	}
}
