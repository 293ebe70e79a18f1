/*
 * Converts a signed integer of 2, 4 or 8 bytes, chosen by ElementByteSize. It returns a boxed
 * short, int or long on read and expects those same exact types on write. Any other size, 1
 * included, throws InvalidOperationException. IntegerArrayAdapter and DoubleAdapter reuse it for
 * each element.
 */
using System;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class IntegerAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public IntegerAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			object value;
			switch(_propertyConfiguration.ElementByteSize)
			{
				case 2:
					value = ByteStreamAdapterHelper.ToInt16(arraySegment.Array, arraySegment.Offset);
					break;
				case 4:
					value = ByteStreamAdapterHelper.ToInt(arraySegment.Array, arraySegment.Offset);
					break;
				case 8:
					value = ByteStreamAdapterHelper.ToInt64(arraySegment.Array, arraySegment.Offset);
					break;
				default:
					throw new InvalidOperationException("Cannot convert to an integer if byte size is not 2, 4, or 8.");
			}

			return value;
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			byte[] value;
			switch(_propertyConfiguration.ElementByteSize)
			{
				case 2:
					// Each cast is an unbox, so the boxed type must match the size exactly: a
					// boxed int with size 2 throws InvalidCastException. BitConverter writes in
					// machine byte order, so 300 becomes {0x2C, 0x01} on little-endian hosts.
					value = BitConverter.GetBytes((short) propertyValue);
					break;
				case 4:
					value = BitConverter.GetBytes((int)propertyValue);
					break;
				case 8:
					value = BitConverter.GetBytes((long) propertyValue);
					break;
				default:
					throw new InvalidOperationException("Cannot stream to bytes if byte size is not 2, 4, or 8.");
			}

			return value;
		}
	}
}
