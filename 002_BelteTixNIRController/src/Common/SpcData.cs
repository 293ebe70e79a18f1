/*
 * Holds 100 SPC points as bytes, with 0xFF marking an empty slot. A new instance holds zeros, so
 * it reports not partially full and an end marker index of -1.
 */
using System;
using System.Linq;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class SpcData : BaseLiveData
    {
        public const byte EmptyMarker = 0xFF;

        public virtual Byte[] SpcDataPts { get; set; } = new Byte[100];

        public virtual Boolean IsPartiallyFull
        {
            get { return SpcDataPts.Contains(EmptyMarker); }
        }

        public virtual Int32 IndexOfEndMarker
        {
            get { return Array.IndexOf(SpcDataPts, EmptyMarker); }
        }
    }
}
