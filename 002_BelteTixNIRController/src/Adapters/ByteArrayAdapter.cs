/*
 * Converts a fixed-length byte array property to and from its raw bytes, driven by one
 * IPropertyConfiguration. Reading hands decoding to ByteStreamAdapterHelper.ToByteArray. Writing
 * runs each byte through ByteAdapter and fits the result to a fixed length.
 */
using System.Collections.Generic;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class ByteArrayAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public ByteArrayAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}
		
		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			return ByteStreamAdapterHelper.ToByteArray(arraySegment.Array, arraySegment.Offset,
					_propertyConfiguration.ElementCount, _propertyConfiguration.ArrayStartIndex, _propertyConfiguration.ArrayLength, _propertyConfiguration.Skip);
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			var byteAdapter = new ByteAdapter(_propertyConfiguration);

			var inputBytes = new List<byte>();
			foreach(var val in (byte[])propertyValue)
			{
				var bytes = byteAdapter.ByteStreamFrom(val);
				inputBytes.AddRange(bytes);
			}

			// The output is always ElementByteSize × ArrayLength bytes. If that product is 4,
			// three encoded bytes leave the last byte zero, and six keep only the first four.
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
