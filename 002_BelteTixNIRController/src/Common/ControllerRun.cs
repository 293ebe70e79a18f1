using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    ///  Holds the K5 run information along with the k5 values.
    /// </summary>
    public class ControllerRun
    {
        /// <summary>
        /// Both members are created here so a new run is never left with a null histogram or null
        /// product data.
        /// </summary>
        public ControllerRun()
        {
            // There are 100 bins, matching the 100 buckets in HistogramBinsInt and in
            // ProcessMeasuredValues.ScaledData.
            McBins = new Double[100];
            ProductData = new ProductData();
        }

        public virtual Boolean IsValid { get; set; }

        public virtual Boolean IsActualData { get; set; }

        public virtual String ControllerName { get; set; }

        public virtual UInt16 ReportId { get; set; }
        
		/// <summary>
        /// Start Time.
        /// </summary>
        public virtual DateTime DateStart { get; set; }
        
		/// <summary>
        /// End Time.
        /// </summary>
        public virtual DateTime DateEnd { get; set; }
        
		/// <summary>
        /// Bins.
        /// </summary>
        public virtual Double[] McBins { get; set; }
        
		/// <summary>
        /// Product Data.
        /// </summary>
        public virtual ProductData ProductData { get; set; }
        
		/// <summary>
        /// Limit of Performance count.
        /// </summary>
        public virtual Int32 LopCount { get; set; }
        
		/// <summary>
        /// High high count.
        /// </summary>
        public virtual Int32 HighHighCount { get; set; }
        
		/// <summary>
        /// High count.
        /// </summary>
        public virtual Int32 HighCount { get; set; }
        
		/// <summary>
        /// Low Count.
        /// </summary>
        public virtual Int32 LowCount { get; set; }
        
		/// <summary>
        /// Low low count.
        /// </summary>
        public virtual Int32 LowLowCount { get; set; }

        /// <summary>
        /// These mirror the labels and notes in CurrentRunInfo, but without their titles.
        /// </summary>
        public virtual String OptLabel1 { get; set; }

        public virtual String OptLabel2 { get; set; }

        public virtual String OptLabel3 { get; set; }

        public virtual String Note1 { get; set; }

        public virtual String Note2 { get; set; }
    }
}
