/*
 * Per-product settings: scaling range and unit, sampling and refresh timing, alarm enables and
 * setpoints, sensor mode and gain, cycle times, label, and a 10-point calibration table. A static
 * InvalidProduct with Index 255 serves as a shared sentinel. CopyFrom copies every public instance
 * property from another product by reflection, skipping RefreshRate and keeping this product's own
 * Index. SortCalibrationTblAsc sorts the calibration pairs by sensor value and moves the leading
 * zero entries to the end.
 */
using System;
using System.Reflection;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class ProductData
    {
        public ProductData()
        {
        }

        /// <summary>
        /// Runs once per type. InvalidProduct is one shared instance with public setters, so
        /// changing its properties affects every holder of it. Its ToString gives "256: Invalid
        /// Product".
        /// </summary>
        static ProductData()
        {
            InvalidProduct = new ProductData
                             {
                                 ProductLabel = "Invalid Product",
                                 Index = 255
                             };
        }

        public static ProductData InvalidProduct { get; private set; }

        public virtual HostStatusByte1 HostStatusByte1 { get; set; }

        public virtual HostStatusByte2 HostStatusByte2 { get; set; }

        public virtual Byte Index { get; set; }

        public virtual Double MinScaledValue { get; set; }

        public virtual Double MaxScaledValue { get; set; }

        public virtual String UnitOfMeasureLabel { get; set; }

        public virtual Double RunningAvgTimespan { get; set; }

        public virtual Double DeltaForDirtyReading { get; set; }

        /// <summary>
        /// Sample time in seconds (10 samples/sec = .1 secs (100 ms))
        /// </summary>
        public virtual Double SampleRate { get; set; }

        /// <summary>
        /// Minimum Refresh rate is .1second/ 100ms
        /// </summary>
        public Double RefreshRate
        {
            // The setter stores the period: a refresh of 4 gives a SampleRate of 0.25, and 0.05
            // would give 20, which is capped to 10. The getter inverts the period and floors the
            // result at 0.1, so a SampleRate of 20 reads back as 0.1. A SampleRate of 0 reads as
            // infinity.
            set { SampleRate = Math.Min((1.0 / value), 10.0); }
            get { return Math.Max(1.0 / SampleRate, 0.1); }
        }

        public virtual Boolean EnableLowLowAlarm { get; set; }

        public virtual Boolean EnableLowAlarm { get; set; }

        public virtual Boolean EnableHighAlarm { get; set; }

        public virtual Boolean EnableHighHighAlarm { get; set; }

        public virtual Boolean EnableLopAlarm { get; set; }

        public virtual Boolean EnableDirtyLensAlarm { get; set; }

        public virtual Boolean EnableOptoPort { get; set; }

        public virtual Double LowLowSetpoint { get; set; }

        public virtual Double LowSetpoint { get; set; }

        public virtual Double HighSetpoint { get; set; }

        public virtual Double HighHighSetpoint { get; set; }

        public virtual Byte CalFilter { get; set; }

        public virtual SensorCompositeMode SensorMode { get; set; }

        public virtual UInt16 LopLowSetpoint { get; set; }

        public virtual UInt16 LopHighSetpoint { get; set; }

        public virtual byte SensorGainRaw { get; set; }

        public virtual double SensorGainPercent
        {
            // Raw 0 maps to 100%, 64 to 50% and 128 to 0%. The setter reverses this through
            // Convert.ToByte, which rounds to the nearest value and throws for percentages above
            // 100 or below about -99.
            get { return 100 - ((double) SensorGainRaw / 128*100); }
            set { SensorGainRaw = Convert.ToByte((100 - value) / 100 * 128); }
        }

        public virtual double CollectTime { get; set; }

        public virtual double MeasureTime { get; set; }

        public virtual double BlowTime { get; set; }

        public virtual String ProductLabel { get; set; } = String.Empty;

        public const int MaxCalibrationLength = 10;

        /// <summary>
        /// SensorValues[i] pairs with EngScaleValue[i]. Both arrays start as 10 zeros.
        /// </summary>
        public virtual Double[] SensorValues { get; set; } = new Double[MaxCalibrationLength];

        public virtual Double[] EngScaleValue { get; set; } = new Double[MaxCalibrationLength];

        public void CopyFrom(ProductData source)
        {
            // Saved here and restored after the loop, so copying another product's settings never
            // moves this product to a different slot.
            var productIndex = Index;
            // RefreshRate is computed from SampleRate and skipped, as its setter would clamp the
            // copied SampleRate: a stored period of 20 s would become 10 s.
            var properties = typeof (ProductData).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var propertyInfo in properties)
            {
                if (propertyInfo.Name == nameof(RefreshRate)) continue;
                var value = propertyInfo.GetValue(source);
                // Reference-type values such as the status objects and calibration arrays are
                // assigned, not cloned, so afterwards this product and the source share them.
                propertyInfo.SetValue(this, value);
            }
            Index = productIndex;
        }

        public void SortCalibrationTblAsc()
        {
            // Sorts SensorValues in ascending order and reorders EngScaleValue in step, which
            // keeps each calibration pair together.
            Array.Sort(SensorValues, EngScaleValue);
            // firstZero receives the index of the first non-zero sensor value. With non-negative
            // values, that is the number of leading zero entries after sorting.
            var firstZero = Array.FindIndex(SensorValues, d => d != 0d);
            if (firstZero == -1)
            {
                return;
            }

            var sensorValues = new double[MaxCalibrationLength];
            var engValues = new double[MaxCalibrationLength];
            // Shifts the non-zero pairs to the front and fills the tail with zeros. Example: eight
            // zeros followed by 3 and 5 become 3, 5 followed by eight zeros.
            Array.Copy(SensorValues, firstZero, sensorValues, 0, MaxCalibrationLength - firstZero);
            Array.Copy(EngScaleValue, firstZero, engValues, 0, MaxCalibrationLength - firstZero);
            Array.Copy(sensorValues, SensorValues, MaxCalibrationLength);
            Array.Copy(engValues, EngScaleValue, MaxCalibrationLength);
        }

        public override String ToString()
        {
            // Shows the index as one-based: Index 0 gives "1: " followed by the label.
            return String.Format("{0}: {1}", Index + 1, ProductLabel);
        }

        public enum SensorCompositeMode
        {
            Average = 0,
            Maximum = 1,
            Minimum = 2
        }
    }
}
