/*
 * Extension methods that convert object arrays, int arrays and bit arrays into byte arrays.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelteTix.NIR.Controller.Helper
{
    public static class ByteArrayExtension
    {
        public static byte[] ToByteArray(this object[] targetObjectArray)
        {
            var cmdSeq = new List<byte>();
            foreach (var item in targetObjectArray)
            {
                // Convert.ToByte throws OverflowException for values outside 0 to 255, so each
                // item must fit in one byte.
                cmdSeq.Add(System.Convert.ToByte(item));
            }

            return cmdSeq.ToArray();
        }

        public static byte[] ToByteArray(this  int[] targetObjectArray)
        {
            var cmdSeq = new List<byte>();
            foreach (var item in targetObjectArray)
            {
                cmdSeq.Add(System.Convert.ToByte(item));
            }

            return cmdSeq.ToArray();
        }

        public static byte[] ToByteArray(this BitArray bits)
        {
            // Rounds up to whole bytes: a 10-bit array gives 2 bytes, and only the top two bits of
            // the last byte are used.
            int numBytes = bits.Count / 8;
            if (bits.Count % 8 != 0) numBytes++;

            byte[] bytes = new byte[numBytes];
            int byteIndex = 0, bitIndex = 0;

            for (int i = 0; i < bits.Count; i++)
            {
                // Bits are packed most significant first, so bit 0 lands in the top bit of byte 0.
                // Bytes start at zero, so only set bits change the result.
                if (bits[i])
                    bytes[byteIndex] |= (byte)(1 << (7 - bitIndex));
                else
                    bytes[byteIndex] |= (byte)(0 << (7 - bitIndex));

                bitIndex++;
                if (bitIndex == 8)
                {
                    bitIndex = 0;
                    byteIndex++;
                }
            }

            return bytes;
        }

    }
}
