using System;
using System.Collections.Generic;

namespace BelteTix.NIR.Controller.Adapters
{
    /// <inheritdoc />
    /// <summary>
    /// Specialized Adapter that takes a byte array from a frame and maps it to the property it was selected to service.
    /// This Adapter will attempt to use the <see cref="IPropertyConfiguration.ArrayElementType" /> to construct an <see cref="Array" /> object.
    /// </summary>
    public class ArrayOfTypeAdapter : AdapterBase
    {
        #region Constructors

        public ArrayOfTypeAdapter(IPropertyConfiguration propertyConfiguration)
        {
            _propertyConfiguration = propertyConfiguration;
        }

        #endregion Constructors

        #region Fields

        private readonly IPropertyConfiguration _propertyConfiguration;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// A segment with no backing array yields double.NaN, not null, and a missing element map
        /// yields null.
        /// </summary>
        public override object ObjectFrom(ArraySegment<byte> arraySegment)
        {
            if (arraySegment.Array == null)
            {
                return double.NaN;
            }

            var type = _propertyConfiguration.ArrayElementType;
            //find the map for the type of element so that we can parse each inner element
            var mapForType = _propertyConfiguration.ClassConfiguration?.ClassMapLocator?.GetMappingOfType(type);

            if (mapForType == null)
            {
                Log.Warn("Unable to parse byte stream, unable to locate a map for {0}", type);
                return null;
            }

            // The length comes from configuration, not from the segment size, so the segment must
            // hold at least ArrayLength minus ArrayStartIndex times ByteSize bytes.
            var array = Array.CreateInstance(type, _propertyConfiguration.ArrayLength);

            //fill our new array with the parsed value for each element
            for (var i = 0; i + _propertyConfiguration.ArrayStartIndex < array.Length; i++)
            {
                //range of frame to parse
                var newSegment = new ArraySegment<byte>(arraySegment.Array, i * mapForType.ByteSize + arraySegment.Offset,
                    mapForType.ByteSize);

                var arrayForObject = new byte[newSegment.Count];
                Array.Copy(newSegment.Array, newSegment.Offset, arrayForObject, 0, newSegment.Count);

                var value = mapForType.ObjectFrom(arrayForObject);
                // Values are placed shifted by ArrayStartIndex; the slots before it stay empty.
                array.SetValue(value, i + _propertyConfiguration.ArrayStartIndex);
            }

            return array;

        }

        public override byte[] ByteStreamFrom(object propertyValue)
        {
            var type = _propertyConfiguration.ArrayElementType;
            //find the map for the type of element so that we can parse each inner element
            var mapForType = _propertyConfiguration.ClassConfiguration?.ClassMapLocator?.GetMappingOfType(type);

            if (mapForType == null)
            {
                Log.Warn("Unable to convert to byte stream, unable to locate a map for {0}", type);
                return null;
            }

            var array = propertyValue as Array;

            var returnList = new List<byte>();

            foreach (var value in array)
            {
                var bytes = mapForType.ByteStreamFrom(value);

                returnList.AddRange(bytes);
            }
          
            // The output is always ElementByteSize times ArrayLength bytes: shorter input is
            // zero-padded and longer input is truncated.
            var properSizeArray = new byte[_propertyConfiguration.ElementByteSize * _propertyConfiguration.ArrayLength];

            if (returnList.Count <= properSizeArray.Length)
            {
                returnList.ToArray().CopyTo(properSizeArray,0);
            }
            else
            {
                var src = returnList.ToArray();
                Array.Copy(src, 0, properSizeArray, 0, properSizeArray.Length);
            }

            return properSizeArray;
        }

        #endregion Public Methods
    }
}
