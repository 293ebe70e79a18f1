/*
 * Holds one sensor reading: validity, address, status and error flags, message counters,
 * controller clock, gain, temperatures, eight photo-eye cell values and the Cal1, Cal2 and
 * LopValue figures derived from them, photo-eye timing, supply voltages, cooler values, hour
 * meters, humidity and a 100-sample stream. The derived figures are recomputed on every read and
 * are never stored.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class SensorReading
    {
        public virtual bool IsValidReading { get; set; }

        public virtual byte Rs485Address { get; set; }

        [Obsolete("Removed in v1.49, use command 0x4B")]
        public virtual Byte VersionMinor { get; set; }

        [Obsolete("Removed in v1.49, use command 0x4B")]
        public virtual Byte VersionMajor { get; set; }

        public virtual Boolean IsPhotoeyeErr { get; set; }

        public virtual Boolean IsBrownout { get; set; }

        public virtual Boolean IsPcbHighTemperature { get; set; }

        public virtual Boolean IsDetectorCellHighTemperature { get; set; }

        public virtual Boolean IsDetectorCellErr { get; set; }

        public virtual Boolean IsDetectorCellCoolerErr { get; set; }

        public virtual Boolean IsMotorControllerFlag { get; set; }

        public virtual Boolean IsMotorErr { get; set; }

        public virtual Boolean IsGainErr { get; set; }

        public virtual Boolean IsHumidityHwErr { get; set; }

        public virtual Boolean IsInputGainErr { get; set; }

        public virtual Boolean IsPcbTempHwErr { get; set; }

        public virtual Boolean SignalClippedErr { get; set; }

        public virtual Boolean IsHighHumidity { get; set; }

        public virtual Boolean IsExternalSensorErr { get; set; }

        public virtual Boolean IsExternalSensorNotPresent { get; set; }

        public virtual Boolean Is24VdcErr { get; set; }

        public virtual Boolean Is5VdcErr { get; set; }

        public virtual Boolean IsLampFailure { get; set; }

        public virtual Boolean IsEepromErr { get; set; }

        public virtual UInt16 SentMsgCount { get; set; }

        public virtual UInt16 GoodMsgCount { get; set; }

        public virtual UInt16 CrcMsgCount { get; set; }

        public virtual UInt16 InvalidMsgLengthCount { get; set; }

        public virtual UInt16 TimeoutCount { get; set; }

        public virtual DateTime ControllerClock { get; set; }

        [Obsolete("Removed in v1.49, use command 0x4B")]
        public virtual DateTime CalibrationDate { get; set; }

        public virtual Byte GainRaw { get; set; }

        public virtual byte SequenceNo { get; set; }

        /// <summary>
        /// Uses the same scale as ProductData: raw 0 gives 100%, 128 gives 0%, and raw values above
        /// 128 give negative percentages.
        /// </summary>
        public virtual double SensorGainPercent 
        { 
            get { 
                return 100 - ((Double)GainRaw / 128 * 100); 
            } 
        }

        /// <summary>
        /// Reverses SensorGainPercent and clamps the input to 0 to 100 first. The cast truncates,
        /// so 50 gives 64, 75 gives 32 and 33.3 gives 85. This method reads no instance state.
        /// </summary>
        public virtual byte CalcGainFromPercent(double gainPercent)
        {
            double gain = gainPercent;
            if (gain > 100)
            {
                // Values above 100% give raw 0, the 100% end of the scale.
                return 0;
            }
            else if (gain < 0)
            {
                // Negative percentages give 128, which is the 0% end of the scale.
                return 128;
            }

            return (byte)((100 - gain) / 100 * 128);
        }

        public virtual double ProductTemp { get; set; }

        public virtual double DetectorCellTemp { get; set; }

        public virtual double PcbTemp { get; set; }

        public virtual UInt16 CellAtPe1 { get; set; }

        public virtual UInt16 CellAtPe2 { get; set; }

        public virtual UInt16 CellAtPe3 { get; set; }

        public virtual UInt16 CellAtPe4 { get; set; }

        public virtual UInt16 CellAtPe5 { get; set; }

        public virtual UInt16 CellAtPe6 { get; set; }

        public virtual UInt16 CellAtPe7 { get; set; }

        public virtual UInt16 CellAtPe8 { get; set; }

        /// <summary>
        /// Reads the same value as CellAtPe3.
        /// </summary>
        public virtual UInt16 LopValue { get { return CellAtPe3; } }

        /// <summary>
        /// Computes (Pe5 - Pe6) / (Pe1 - Pe2) × 10000. The UInt16 subtraction is done in int, so
        /// either difference can be negative. Example: 600 and 400 over 1000 and 0 gives 2000. Any
        /// result outside Int32, including infinity or NaN, returns 0.
        /// </summary>
        public virtual Int32 Cal2 
        { 
            get 
            {
                try
                {
                    // Double division by zero does not throw; it gives infinity or NaN, so the
                    // Int32 cast is checked to throw and reach the catch.
                    return checked((Int32) ((Double)(CellAtPe5 - CellAtPe6)/(CellAtPe1 - CellAtPe2)*10000));
                }
                catch (Exception)
                {
                    return 0;
                }
            } 
        }

        /// <summary>
        /// Computes (Pe7 - Pe8) / (Pe3 - Pe4) × 10000, with the same zero fallback as Cal2. The
        /// cast truncates toward zero, so a result of 1234.9 becomes 1234.
        /// </summary>
        public virtual Int32 Cal1 
        { 
            get 
            {
                try
                {
                    return checked((Int32) ((Double)(CellAtPe7 - CellAtPe8)/(CellAtPe3 - CellAtPe4)*10000));
                }
                catch (Exception)
                {
                    return 0;
                }
            } 
        }

        public virtual Double DeltaTimeBetweenPe01 { get; set; }

        public virtual Double DeltaTimeBetweenPe12 { get; set; }

        public virtual Double DeltaTimeBetweenPe23 { get; set; }

        public virtual Double DeltaTimeBetweenPe34 { get; set; }

        public virtual Double DeltaTimeBetweenPe45 { get; set; }

        public virtual Double DeltaTimeBetweenPe56 { get; set; }

        public virtual Double DeltaTimeBetweenPe67 { get; set; }

        public virtual Double DeltaTimeBetweenPe78 { get; set; }

        public virtual Double DeltaTimeBetweenPe80 { get; set; }

        public virtual Int16 SampleTimeDelta { get; set; }

        public virtual Double Vdc24 { get; set; }

        public virtual Double Vdc5 { get; set; }

        public virtual Double CoolerSetpoint { get; set; }

        public virtual Double CoolerVoltage { get; set; }

        public virtual Double CoolerCurrent { get; set; }

        public virtual UInt32 LampMinuteMeter { get; set; }

        public virtual UInt32 MotorMinuteMeter { get; set; }

        public virtual Int32 PowerUpSeconds { get; set; }

        public virtual UInt32 RuntimeMinuteMeter { get; set; }

        public virtual UInt16 MotorRpm { get; set; }

        public virtual byte Humidity { get; set; }

        /// <summary>
        /// Starts as 100 zeros.
        /// </summary>
        public virtual UInt16[] SampleStream { get; set; } = new UInt16[100];
    }
}
