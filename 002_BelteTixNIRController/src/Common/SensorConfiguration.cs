/*
 * Holds identification and build data for a sensor: RS-485 address, version bytes, calibration and
 * manufacture dates, board and mechanical build versions, three serial strings, four frequency
 * filter positions and an external temperature range.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class SensorConfiguration
    {
        public virtual Byte Rs485Address { get; set; }

        public virtual Byte VersionMinor { get; set; }

        public virtual Byte VersionMajor { get; set; }

        public virtual DateTime CalibrationDate { get; set; }

        public virtual DateTime ManufactureDate { get; set; }

        public virtual Byte PcbProcessorVersion { get; set; }

        public virtual Byte PcbPowerVersion { get; set; }

        public virtual Byte MechBuildVersion { get; set; }

        public virtual String SerialNoIrCell { get; set; }

        public virtual String SerialNoSensor { get; set; }

        public virtual String SerialModelNo { get; set; }

        public virtual UInt16 FreqFilterPositionA { get; set; }

        public virtual UInt16 FreqFilterPositionB { get; set; }

        public virtual UInt16 FreqFilterPositionC { get; set; }

        public virtual UInt16 FreqFilterPositionD { get; set; }

        public virtual Int32 ExtTempMin { get; set; }

        public virtual Int32 ExtTempMax { get; set; }
    }
}
