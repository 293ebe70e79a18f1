using System;
using System.Collections;

namespace BelteTix.NIR.Controller.Adapters
{
    /// <inheritdoc />
    /// <summary>
    /// Specialized Adapter that takes a byte array from a frame and maps it to the property it was selected to service.
    /// </summary>
    public class BooleanAdapter : AdapterBase
    {
        #region Constructors

        /// <summary>
        /// A BitIndex of -1 means the whole byte is the flag, so any non-zero byte reads as true.
        /// </summary>
        public BooleanAdapter()
        {
            BitIndex = -1;
        }

        #endregion Constructors

        #region Public Properties

        public int BitIndex { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// BitArray numbers bits from the least significant, so BitIndex 2 on 0x04 gives true.
        /// </summary>
        public override object ObjectFrom(ArraySegment<byte> arraySegment)
        {
            var bitArray = new BitArray(new[] { arraySegment.Array[arraySegment.Offset] });

            return BitIndex != -1 ? bitArray[BitIndex] : Convert.ToBoolean(arraySegment.Array[arraySegment.Offset]);
        }

        public override byte[] ByteStreamFrom(object propertyValue)
        {
            var value = new byte[1];
            value[0] = Convert.ToByte(propertyValue);
            // true with BitIndex 3 gives 0x08; other bits of the byte are always written as zero.
            if (BitIndex >= 0)
                value[0] = (byte)(value[0] << BitIndex);

            return value;
        }

        #endregion Public Methods
    }
}
