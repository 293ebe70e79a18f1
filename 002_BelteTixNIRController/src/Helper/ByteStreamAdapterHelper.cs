/*
 * Extension methods that turn slices of a received byte array into text, dates, numeric arrays and
 * single integers, plus an in-place byte range filter. Numbers are read with BitConverter, so they
 * follow the machine's byte order. The array readers allocate the full target array and fill it
 * from targetStartIndex on, leaving earlier slots at zero. They log the values when debug logging
 * is on. The date parsers share one six-byte layout, and the shorter forms pad it with zeros.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Data.SqlTypes;
using NLog;

namespace BelteTix.NIR.Controller.Helper
{
    internal static class ByteStreamAdapterHelper
    {
        #region Private Fields

        /// <summary>
        /// Logger named after this class; the array readers use it only to dump parsed values.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #endregion Private Fields

        #region Internal Methods

        internal static string ConvertToText(this byte[] source, int sourceStartIndex, int sourceCount)
        {
            // Decodes sourceCount bytes as UTF-8 and drops everything from the first NUL on, so
            // the bytes 'A', 'B', 0, 'C' give "AB".
            var result = System.Text.Encoding.UTF8.GetString(source, sourceStartIndex, sourceCount);
            var n = result.IndexOf('\0');
            if (n != -1)
            {
                result = result.Remove(n);
            }
            return result;
        }

        internal static DateTime ParseDate3Bytes(this byte[] source, int sourceStartIndex)
        {
            // Bytes are year, month, day, hour, minute, second; copying only 3 into the zeroed
            // buffer leaves the time at midnight.
            var date = new byte[6];
            Buffer.BlockCopy(source, sourceStartIndex, date, 0, 3);
            return ParseDate6Bytes(date, 0);
        }

        internal static DateTime ParseDate5Bytes(this byte[] source, int sourceStartIndex)
        {
            var date = new byte[6];
            // Copying 5 bytes keeps hour and minute and leaves seconds at zero.
            Buffer.BlockCopy(source, sourceStartIndex, date, 0, 5);
            return ParseDate6Bytes(date, 0);
        }

        internal static DateTime ParseDate6Bytes(this byte[] source, int sourceStartIndex)
        {
            var minValue = (DateTime)SqlDateTime.MinValue;

            // Out-of-range fields return SqlDateTime.MinValue instead of throwing. A zero month or
            // day, or a day past the month's end, passes these checks. The constructor then
            // throws, and the catch also turns that into the minimum value.
            if (source[sourceStartIndex + 1] > 12)
            {
                return minValue;
            }
            if (source[sourceStartIndex + 2] > 31)
            {
                return minValue;
            }
            if (source[sourceStartIndex + 3] > 23)
            {
                return minValue;
            }
            if (source[sourceStartIndex + 4] > 59)
            {
                return minValue;
            }
            if (source[sourceStartIndex + 5] > 59)
            {
                return minValue;
            }

            try
            {
                // The first byte is an offset from the year 2000, so only years 2000 to 2255 can
                // be expressed.
                return new DateTime(
                    2000 + source[sourceStartIndex],
                    source[sourceStartIndex + 1],
                    source[sourceStartIndex + 2],
                    source[sourceStartIndex + 3],
                    source[sourceStartIndex + 4],
                    source[sourceStartIndex + 5]);
            }
            catch (Exception)
            {
                return (DateTime)SqlDateTime.MinValue;
            }
        }

        internal static string[] ToArray(this byte[] source, int sourceStartIndex, int stringSize, int targetArrayLength, int sourceSkip)
        {
            var array = new string[targetArrayLength];
            for (var i = 0; i < targetArrayLength; i++)
            {
                // String i starts at sourceStartIndex + i * (stringSize + sourceSkip); with size 4
                // and skip 2, string 2 starts 12 bytes in.
                array[i] = ConvertToText(source, sourceStartIndex + (i * sourceSkip) + (i * stringSize), stringSize);
            }
            return array;
        }

        internal static byte[] ToByteArray(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength, int sourceSkip)
        {
            var array = new byte[targetArrayLength];
            // The loop runs sourceByteCount times, one byte each, so sourceByteCount +
            // targetStartIndex must not exceed targetArrayLength or the write throws
            // IndexOutOfRangeException.
            for (var i = 0; i < sourceByteCount; i++)
            {
                // Byte i is read at sourceByteOffset + i * (sourceSkip + 1); with offset 10 and
                // skip 1, byte 3 comes from index 16.
                array[i + targetStartIndex] = source[(i * sourceSkip) + i + sourceByteOffset];
            }
            if (Log.IsDebugEnabled)
            {
                // Each byte is shown as two-digit hex with a 0x prefix.
                Log.Trace("Array values: {0}", string.Join(", ", array.Select(x => @"0x" + x.ToString(@"X2")).ToArray()));
            }
            return array;
        }

        internal static ushort[] ToUInt16Array(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength)
        {
            var array = new ushort[targetArrayLength];
            for (var i = 0; i < sourceByteCount; i++)
            {
                // Element i is read from sourceByteOffset + 2 * i with no gaps, and the loop runs
                // sourceByteCount times, once per element, so 3 elements from offset 4 read bytes
                // 4 to 9.
                array[i + targetStartIndex] = source.ToUInt16((i * 2) + sourceByteOffset);
            }
            if (Log.IsDebugEnabled)
            {
                Log.Trace("Array values: {0}", string.Join(", ", array.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray()));
            }
            return array;
        }

        internal static uint[] ToUInt32Array(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength)
        {
            var array = new uint[targetArrayLength];
            for (var i = 0; i < sourceByteCount; i++)
            {
                // Four-byte stride: element i starts at sourceByteOffset + 4 * i.
                array[i + targetStartIndex] = source.ToUInt((i * 4) + sourceByteOffset);
            }
            if (Log.IsDebugEnabled)
            {
                Log.Trace("Array values: {0}", string.Join(", ", array.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray()));
            }
            return array;
        }

        internal static ulong[] ToUInt64Array(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength)
        {
            var array = new ulong[targetArrayLength];
            for (var i = 0; i < sourceByteCount; i++)
            {
                // Eight-byte stride: element i starts at sourceByteOffset + 8 * i.
                array[i + targetStartIndex] = source.ToUInt64((i * 8) + sourceByteOffset);
            }
            if (Log.IsDebugEnabled)
            {
                Log.Trace("Array values: {0}", string.Join(", ", array.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray()));
            }
            return array;
        }

        internal static short[] ToInt16Array(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength)
        {
            var array = new short[targetArrayLength];
            for (var i = 0; i < sourceByteCount; i++)
            {
                // Signed counterpart of ToUInt16Array, with the same two-byte stride.
                array[i + targetStartIndex] = source.ToInt16((i * 2) + sourceByteOffset);
            }
            if (Log.IsDebugEnabled)
            {
                Log.Trace("Array values: {0}", string.Join(", ", array.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray()));
            }
            return array;
        }

        internal static int[] ToInt32Array(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength)
        {
            var array = new int[targetArrayLength];
            for (var i = 0; i < sourceByteCount; i++)
            {
                // Signed four-byte stride, as in ToUInt32Array.
                array[i + targetStartIndex] = source.ToInt((i * 4) + sourceByteOffset);
            }
            if (Log.IsDebugEnabled)
            {
                Log.Trace("Array values: {0}", string.Join(", ", array.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray()));
            }
            return array;
        }

        internal static long[] ToInt64Array(this byte[] source, int sourceByteOffset, int sourceByteCount, int targetStartIndex, int targetArrayLength)
        {
            var array = new long[targetArrayLength];
            for (var i = 0; i < sourceByteCount; i++)
            {
                array[i + targetStartIndex] = source.ToInt64((i * 8) + sourceByteOffset);
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Array values: {0}", string.Join(", ", array.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray()));
            }
            return array;
        }

        internal static int ToInt(this byte[] source, int sourceStartIndex)
        {
            // BitConverter throws ArgumentException when fewer than four bytes remain after
            // sourceStartIndex.
            return BitConverter.ToInt32(source, sourceStartIndex);
        }

        internal static short ToInt16(this byte[] source, int sourceStartIndex)
        {
            return BitConverter.ToInt16(source, sourceStartIndex);
        }

        internal static long ToInt64(this byte[] source, int sourceStartIndex)
        {
            return BitConverter.ToInt64(source, sourceStartIndex);
        }

        internal static uint ToUInt(this byte[] source, int sourceStartIndex)
        {
            return BitConverter.ToUInt32(source, sourceStartIndex);
        }

        internal static ushort ToUInt16(this byte[] source, int sourceStartIndex)
        {
            return BitConverter.ToUInt16(source, sourceStartIndex);
        }

        internal static ulong ToUInt64(this byte[] source, int sourceStartIndex)
        {
            return BitConverter.ToUInt64(source, sourceStartIndex);
        }

        /// <summary>
        /// Filter a range of bytes in a byte array.
        /// Every byte outside the range [min, max] is replaced by the supplied new value.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="newValue"></param>
        internal static void Filter(this byte[] data, byte min, byte max, byte newValue)
        {
            // Works in place and returns nothing: with min 10 and max 20, a byte of 25 or 5
            // becomes newValue, while 10 and 20 stay.
            for (var i = 0; i < data.Length; i++)
            {
                var d = data[i];
                if (d < min || d > max)
                {
                    data[i] = newValue;
                }
            }
        }

        #endregion Internal Methods
    }
}
