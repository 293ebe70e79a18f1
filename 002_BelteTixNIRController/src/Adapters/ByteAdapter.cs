using System;

namespace BelteTix.NIR.Controller.Adapters
{
    /// <inheritdoc />
    /// <summary>
    /// Specialized Adapter that takes a byte array from a frame and maps it to the property it was selected to service.
    /// This class works specifically with the <see cref="byte" /> type.
    /// </summary>
    public class ByteAdapter : AdapterBase
    {
        #region Constructors

        public ByteAdapter(IPropertyConfiguration propertyConfiguration)
        {
            _propertyConfiguration = propertyConfiguration;
        }

        #endregion Constructors

        #region Fields

        private IPropertyConfiguration _propertyConfiguration;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Reads only the byte at the segment's offset; any further bytes in the segment are
        /// ignored.
        /// </summary>
        public override object ObjectFrom(ArraySegment<byte> arraySegment)
        {
            return arraySegment.Array[arraySegment.Offset];
        }

        public override byte[] ByteStreamFrom(object propertyValue)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255 instead of
            // wrapping them.
            var value = Convert.ToByte(propertyValue);
            return new[] { value };
        }

        #endregion Public Methods
    }
}
