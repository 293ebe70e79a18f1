/*
 * Converts an unsigned integer of 2, 4 or 8 bytes, chosen by ElementByteSize. It returns a boxed
 * ushort, uint or ulong on read and expects those same types on write. Any other size throws
 * InvalidOperationException. UIntegerArrayAdapter reuses it for each element.
 */
using System;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class UIntegerAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public UIntegerAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			object value;
			switch(_propertyConfiguration.ElementByteSize)
			{
				case 2:
					value = ByteStreamAdapterHelper.ToUInt16(arraySegment.Array, arraySegment.Offset);
					break;
				case 4:
					value = ByteStreamAdapterHelper.ToUInt(arraySegment.Array, arraySegment.Offset);
					break;
				case 8:
					value = ByteStreamAdapterHelper.ToUInt64(arraySegment.Array, arraySegment.Offset);
					break;
				default:
					throw new InvalidOperationException("Cannot convert to an unsigned integer if byte size is not 2, 4, or 8.");
			}

			return value;
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			byte[] value;
			switch(_propertyConfiguration.ElementByteSize)
			{
				case 2:
					// Each cast unboxes, so the value must be boxed as exactly ushort, uint or
					// ulong for sizes 2, 4 and 8; a boxed int throws InvalidCastException.
					// BitConverter uses machine byte order, so 0x1234 becomes {0x34, 0x12} on
					// little-endian hosts.
					value = BitConverter.GetBytes((ushort) propertyValue);
					break;
				case 4:
					value = BitConverter.GetBytes((uint)propertyValue);
					break;
				case 8:
					value = BitConverter.GetBytes((ulong) propertyValue);
					break;
				default:
					throw new InvalidOperationException("Cannot stream to bytes if byte size is not 2, 4, or 8.");
			}

			return value;
		}
	}
}
