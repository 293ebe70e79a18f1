/*
 * Converts arrays of unsigned 2, 4 or 8-byte integers. Reading hands Offset, ElementCount,
 * ArrayStartIndex and ArrayLength to the ByteStreamAdapterHelper method for that size. Writing
 * encodes each element through UIntegerAdapter and fits the joined bytes to a fixed length.
 */
using System;
using System.Collections.Generic;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class UIntegerArrayAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public UIntegerArrayAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			object arrayVal;
			switch (_propertyConfiguration.ElementByteSize)
			{
				case 2:
					arrayVal = ByteStreamAdapterHelper.ToUInt16Array(arraySegment.Array, arraySegment.Offset,
									_propertyConfiguration.ElementCount, _propertyConfiguration.ArrayStartIndex, _propertyConfiguration.ArrayLength);
					break;
				case 4:
					arrayVal = ByteStreamAdapterHelper.ToUInt32Array(arraySegment.Array, arraySegment.Offset,
									_propertyConfiguration.ElementCount, _propertyConfiguration.ArrayStartIndex, _propertyConfiguration.ArrayLength);
					break;
				case 8:
					arrayVal = ByteStreamAdapterHelper.ToUInt64Array(arraySegment.Array, arraySegment.Offset,
									_propertyConfiguration.ElementCount, _propertyConfiguration.ArrayStartIndex, _propertyConfiguration.ArrayLength);
					break;
				default:
					// Size 1 and any size other than 2, 4 or 8 end here.
					throw new InvalidOperationException("Cannot convert to an integer if byte size is not 2, 4, or 8.");
			}

			return arrayVal;
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			var adapter = new UIntegerAdapter(_propertyConfiguration);

			var inputBytes = new List<byte>();
			// The elements must be ushort, uint or ulong to match the 2, 4 or 8-byte size, as
			// ObjectFrom returns them, or the unbox inside UIntegerAdapter throws.
			foreach(var val in (Array)propertyValue)
			{
				var bytes = adapter.ByteStreamFrom(val);
				inputBytes.AddRange(bytes);
			}

			// The result is always ElementByteSize × ArrayLength bytes. With size 2 and length 4
			// that is 8 bytes, so three ushorts leave the last 2 bytes zero and six keep only the
			// first four. The writer ignores ArrayStartIndex and starts element 0 at byte 0.
			var outputBytes = new byte[_propertyConfiguration.ElementByteSize * _propertyConfiguration.ArrayLength];
			if (inputBytes.Count <= outputBytes.Length)
			{
				inputBytes.ToArray().CopyTo(outputBytes, 0);
			}
			else
			{
				System.Array.Copy(inputBytes.ToArray(), 0, outputBytes, 0, outputBytes.Length);
			}

			return outputBytes;
		}
	}
}
