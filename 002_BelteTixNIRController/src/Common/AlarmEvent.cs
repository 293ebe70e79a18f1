using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Contains alarms caught by the controller
    /// </summary>
    [Serializable]
    public class AlarmEvent
    {
        /// <summary>
        /// Device address
        /// </summary>
        public virtual byte DeviceId { get; set; }

        /// <summary>
        /// Alarm type like Sensor or Process
        /// </summary>
        public virtual AlarmType AlarmType { get; set; }

        /// <summary>
        /// Time of alarm occurance
        /// </summary>
        public virtual DateTime Timestamp { get; set; }

        /// <summary>
        /// Input value
        /// </summary>
        public virtual double Value { get; set; }

        /// <summary>
        /// If the alarm is active
        /// </summary>
        public virtual bool IsActive { get; set; }
    }
}
