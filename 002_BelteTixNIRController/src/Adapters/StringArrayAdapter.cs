/*
 * Converts an array of fixed-width strings. Reading uses ByteStreamAdapterHelper.ToArray with
 * ElementByteSize, ArrayLength and Skip, and writing encodes each element with StringAdapter.
 */
using System.Collections.Generic;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class StringArrayAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public StringArrayAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			return ByteStreamAdapterHelper.ToArray(arraySegment.Array, arraySegment.Offset,
						_propertyConfiguration.ElementByteSize, _propertyConfiguration.ArrayLength, _propertyConfiguration.Skip);
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			var inputBytes = new List<byte>();

			foreach(var val in (string[])propertyValue)
			{
				var bytes = new StringAdapter(_propertyConfiguration).ByteStreamFrom(val);
				inputBytes.AddRange(bytes);
			}
			
			// Each string fills exactly ElementByteSize bytes, so element i starts at i ×
			// ElementByteSize. With size 8 and length 3, two strings give 16 bytes followed by 8
			// zeros, and a fourth string is cut off.
			var outputBytes = new byte[_propertyConfiguration.ElementByteSize * _propertyConfiguration.ArrayLength];

			if(inputBytes.Count <= outputBytes.Length)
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
