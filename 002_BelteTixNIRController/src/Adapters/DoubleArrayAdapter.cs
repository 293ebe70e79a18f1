/*
 * Converts an array of scaled numbers by applying DoubleAdapter to each element, so Scale and the
 * byte-size rules match the single-value case. Reading places the decoded elements into a
 * zero-filled array. Writing joins the element encodings and fits them to a fixed length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelteTix.NIR.Core;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Adapters
{
    public class DoubleArrayAdapter : AdapterBase
    {
        private readonly IPropertyConfiguration _propertyConfiguration;

        public DoubleArrayAdapter(IPropertyConfiguration propertyConfiguration)
        {
            _propertyConfiguration = propertyConfiguration;
        }

        public override object ObjectFrom(System.ArraySegment<byte> arraySegment)
        {
            if(arraySegment.Array == null)
            {
                // A missing buffer yields a boxed double.NaN rather than an array.
                return double.NaN;
            }

            var adapter = new DoubleAdapter(_propertyConfiguration);

            var arrayVal = new double[_propertyConfiguration.ArrayLength];
            // Element i is read at Offset + i × ElementByteSize and stored at i + ArrayStartIndex.
            // With size 2, count 3, start 1, length 5 and Offset 10, bytes 10, 12 and 14 fill
            // slots 1 to 3, and slots 0 and 4 stay zero. If ElementCount + ArrayStartIndex exceeds
            // ArrayLength, the store throws IndexOutOfRangeException.
            for(var i = 0; i < _propertyConfiguration.ElementCount; i++)
            {
                var val = adapter.ObjectFrom(new System.ArraySegment<byte>(
                    arraySegment.Array,
                    (i * _propertyConfiguration.ElementByteSize) + arraySegment.Offset,
                    _propertyConfiguration.ElementByteSize));

                arrayVal[i + _propertyConfiguration.ArrayStartIndex] = Convert.ToDouble(val);
            }

            // The guard skips building the joined string when debug logging is off.
            if(Log.IsDebugEnabled)
            {
                Log.Debug("Array values: {0}",
                    string.Join(", ", (arrayVal.Select(x => x.ToString(CultureInfo.InvariantCulture))).ToArray()));
            }

            return arrayVal;
        }

        public override byte[] ByteStreamFrom(object propertyValue)
        {
            var adapter = new DoubleAdapter(_propertyConfiguration);

            var inputBytes = new List<byte>();
            foreach(var val in (double[])propertyValue)
            {
                var bytes = adapter.ByteStreamFrom(val);
                inputBytes.AddRange(bytes);
            }

            // Unlike ObjectFrom, this does not apply ArrayStartIndex: element 0 is written at byte
            // 0. The result is zero-padded or truncated to ElementByteSize × ArrayLength bytes.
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
