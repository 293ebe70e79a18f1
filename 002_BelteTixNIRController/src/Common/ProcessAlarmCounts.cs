using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Five counters, one for each process alarm level, each a signed 32-bit count.
    /// </summary>
    [Serializable]
    public class ProcessAlarmCounts
    {
        /// <summary>
        /// Number of low current alarms received
        /// </summary>
        public virtual Int32 LopCount { get; set; }
        /// <summary>
        /// Number of high high alarms received
        /// </summary>
        public virtual Int32 HighHighCount { get; set; }
        /// <summary>
        /// Number of high alarms received
        /// </summary>
        public virtual Int32 HighCount { get; set; }
        /// <summary>
        /// Number of low alarms received
        /// </summary>
        public virtual Int32 LowCount { get; set; }
        /// <summary>
        /// Number of low low alarms received
        /// </summary>
        public virtual Int32 LowLowCount { get; set; }
    }
}
