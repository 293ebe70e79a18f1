/*
 * Converts a string to and from a fixed-width UTF-8 field of ElementByteSize bytes. Reading uses
 * ByteStreamAdapterHelper.ConvertToText, while writing trims, truncates and zero-pads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class StringAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public StringAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			return ByteStreamAdapterHelper.ConvertToText(arraySegment.Array, arraySegment.Offset, _propertyConfiguration.ElementByteSize);
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			var data = new byte[_propertyConfiguration.ElementByteSize];

			// A null or empty value gives an all-zero field.
			if(string.IsNullOrEmpty((string) propertyValue))
			{
				return data;
			}

			var characters = propertyValue.ToString().Trim().ToCharArray();
			var length = characters.Length;

			// Whole characters are dropped, so no multi-byte sequence is cut. With size 4, "héllo"
			// needs 6 bytes and "héll" needs 5, so "hél" is kept at 4.
			while((length > 0 ) && Encoding.UTF8.GetByteCount(characters, 0, length) > data.Length)
			{
				// Slice off characters until the resulting utf8-byte length finally resolve into the buffer
				--length;
			}

			Encoding.UTF8.GetBytes(characters, 0, length).CopyTo(data, 0);
			return data;
		}
	}
}
