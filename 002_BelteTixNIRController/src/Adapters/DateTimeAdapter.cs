/*
 * Maps a DateTime to a 3, 5 or 6-byte form chosen by ElementByteSize. The bytes are year minus
 * 1900, month and day, then hour and minute, then second. Reading hands the layout to
 * ByteStreamAdapterHelper's parse methods, while writing builds the bytes here.
 */
using System;
using System.Linq;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
	public class DateTimeAdapter : AdapterBase
	{
		private readonly IPropertyConfiguration _propertyConfiguration;

		public DateTimeAdapter(IPropertyConfiguration propertyConfiguration)
		{
			_propertyConfiguration = propertyConfiguration;
		}

		public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
		{
			// Any ElementByteSize other than 3, 5 or 6 returns this default, 1 January of year 1,
			// without an error, although ByteStreamFrom throws for the same sizes.
			DateTime value = new DateTime();
			if (_propertyConfiguration.ElementByteSize == 3)
			{
				value = ByteStreamAdapterHelper.ParseDate3Bytes(arraySegment.Array, arraySegment.Offset);
			}

			if (_propertyConfiguration.ElementByteSize == 5)
			{
				value = ByteStreamAdapterHelper.ParseDate5Bytes(arraySegment.Array, arraySegment.Offset);
			}

            if (_propertyConfiguration.ElementByteSize == 6)
            {
                value = ByteStreamAdapterHelper.ParseDate6Bytes(arraySegment.Array, arraySegment.Offset);
            }

			return value;
		}

		public override byte[] ByteStreamFrom(object propertyValue)
		{
			if (_propertyConfiguration.ElementByteSize == 3)
			{
				var value = (DateTime)propertyValue;
				// The year takes one byte as an offset from 1900, so only 1900 to 2155 fit. For
				// example, 2024-03-05 becomes {124, 3, 5}.
				return new byte[]
				{
					(byte)(value.Year - 1900),
					(byte)value.Month,
					(byte)value.Day,
				};
			}

			if (_propertyConfiguration.ElementByteSize == 5)
			{
				var value = (DateTime)propertyValue;
				return new byte[]
				{
					(byte)(value.Year - 1900),
					(byte)value.Month,
					(byte)value.Day,
					(byte)value.Hour,
					(byte)value.Minute
				};
			}

			if (_propertyConfiguration.ElementByteSize == 6)
			{
				var value = (DateTime)propertyValue;
				// At 14:30:15 on that date this gives {124, 3, 5, 14, 30, 15}; the 5-byte form
				// simply drops the seconds.
				return new byte[]
				{
					(byte)(value.Year - 1900),
					(byte)value.Month,
					(byte)value.Day,
					(byte)value.Hour,
					(byte)value.Minute,
                    (byte)value.Second
				};
			}

			throw new ArgumentException("Unable to byte stream from datetime object, invalid ElementByteSize");
		}
	}
}
