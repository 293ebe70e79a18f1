using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Analog output calibration data.
    /// </summary>
    [Serializable]
    public class AoCalibrationSettings
    {
        /// <summary>
        /// Analog output channel number
        /// </summary>
        public virtual byte ChannelNo { get; set; }

        /// <summary>
        /// Low calibration set point
        /// </summary>
        public virtual double LowSp { get; set; }

        /// <summary>
        /// High calibration set point
        /// </summary>
        public virtual double HighSp { get; set; }

        /// <summary>
        /// Actual low calibration reading
        /// </summary>
        public virtual double LowActual { get; set; }

        /// <summary>
        /// Actual high calibration reading
        /// </summary>
        public virtual double HighActual { get; set; }
    }
}
