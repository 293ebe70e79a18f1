using System;
using System.Linq;


namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Holds up to 100 scaled readings. Slots that have not been filled are marked with
    /// EmptyMarker.
    /// </summary>
    [Serializable]
	public class ProcessMeasuredValues
    {
        /// <summary>
        /// This is a sentinel rather than a real reading. Any stored value that is exactly equal to
        /// it is treated as an empty slot.
        /// </summary>
        public const Double EmptyMarker = 2147483.647;

        /// <summary>
        /// Array elements default to 0.0, not EmptyMarker. Whoever fills the array must write the
        /// marker into unused slots for the methods below to detect them.
        /// </summary>
        public virtual Double[] ScaledData { get; set; } = new Double[100];

        /// <summary>
        /// Scaled minimum calibration value.
        /// </summary>
        public virtual Double MinScaledValue { get; set; }

        /// <summary>
        /// Scaled maximum calibration value.
        /// </summary>
        public virtual Double MaxScaledValue { get; set; }

        /// <summary>
        /// Last Raw measured value.
        /// </summary>
        public virtual UInt32 LastRawValue { get; set; }

        /// <summary>
        /// Last scaled measured value.
        /// </summary>
        public virtual Double LastScaledValue { get; set; }

        /// <summary>
        /// Last Lop measured value.
        /// </summary>
        public virtual UInt16 LastLopValue { get; set; }

        /// <summary>
        /// This is true when any slot holds the marker. It does not require the marked slots to be
        /// at the end.
        /// </summary>
        public virtual Boolean IsPartiallyFull()
        {
            return ScaledData.Contains(EmptyMarker);
        }

        /// <summary>
        /// Returns the first marked slot, which is also the count of leading values, or -1 when no
        /// slot is marked.
        /// </summary>
        public virtual Int32 IndexOfEndMarker()
        {
            return Array.IndexOf(ScaledData, EmptyMarker);
        }
    }
}
