/*
 * Converts a scaled fixed-point number to and from a double. Reading decodes an integer of 1 byte
 * (taken as unsigned), 2, 4 or 8 bytes and divides it by Scale. Writing multiplies by Scale,
 * rounds, and passes the integer encoding to ByteAdapter or IntegerAdapter.
 */
using System;
using NLog;
using BelteTix.NIR.Controller.Properties;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class DoubleAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public DoubleAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			double typedValue;
			switch(_propertyConfiguration.ElementByteSize)
			{
				case 1:
					typedValue = Convert.ToDouble(arraySegment.Array[arraySegment.Offset]);
					break;
				case 2:
					typedValue = Convert.ToDouble(ByteStreamAdapterHelper.ToInt16(arraySegment.Array, arraySegment.Offset));
					break;
				case 4:
					typedValue = Convert.ToDouble(ByteStreamAdapterHelper.ToInt(arraySegment.Array, arraySegment.Offset));
					break;
				case 8:
					typedValue = Convert.ToDouble(ByteStreamAdapterHelper.ToInt64(arraySegment.Array, arraySegment.Offset));
					break;
				default:
					throw new ArgumentException(Resources.InvalidDoubleConvertArg, "propertyConfiguration");
			}

			// A Scale of 10 turns a raw 1234 into 123.4, and a Scale of zero leaves the raw value
			// as it is.
			if(_propertyConfiguration.Scale != 0)
			{
				typedValue = typedValue / _propertyConfiguration.Scale;
			}

			return typedValue;
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			// For Scale 10, the value 12.34 becomes 123 before encoding. A Scale of zero means the
			// value is written unscaled, as reading treats it.
			var scaledValue = Math.Round(_propertyConfiguration.Scale != 0 ? (double)propertyValue * _propertyConfiguration.Scale : (double)propertyValue);

			byte[] value;
			var integerAdapter = new IntegerAdapter(_propertyConfiguration);

			switch(_propertyConfiguration.ElementByteSize)
			{
				case 1:
					// Convert.ToByte throws OverflowException when the scaled value falls outside
					// 0 to 255. The same applies to the Int16, Int32 and Int64 ranges below.
					value = new ByteAdapter(_propertyConfiguration).ByteStreamFrom(Convert.ToByte(scaledValue));
					break;
				case 2:
					value = integerAdapter.ByteStreamFrom(Convert.ToInt16(scaledValue));
					break;
				case 4:
					value = integerAdapter.ByteStreamFrom(Convert.ToInt32(scaledValue));
					break;
				case 8:
					value = integerAdapter.ByteStreamFrom(Convert.ToInt64(scaledValue));
					break;
				default:
					// Unsupported sizes return null here, whereas ObjectFrom throws
					// ArgumentException for them.
					value = null;
					break;
			}

			return value;
		}
	}
}
