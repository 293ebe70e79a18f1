using System;
using BelteTix.NIR.Core;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Contains all the base k5 data. This is used in communications but is never seen directly by the user.
    /// </summary>
    [Serializable]
	public class BaseLiveData :
        IAlarmMonitor
    {
        /// <summary>
        /// Reports the alarm bit from HostStatusByte1. It will throw if HostStatusByte1 has been
        /// set to null.
        /// </summary>
        public virtual bool HasAlarm 
		{
            get
            {
                return HostStatusByte1.AlarmActive;
            }
        }

        /// <summary>
        /// Communications - how many messages have been sent to this RMD.
        /// </summary>
        public virtual ushort SentMsgCount { get; set; }
        
        /// <summary>
        /// Communications - how many of the sent messages had a valid CRC.
        /// </summary>
        public virtual ushort GoodMsgCount { get; set; }

        /// <summary>
        /// Communications - how many messages were received, but failed the Validate CRC check.
        /// </summary>
        public virtual ushort CrcMsgCount { get; set; }

        /// <summary>
        /// Communications - how many messages were received, but failed the Validate Length check.
        /// </summary>
        public virtual ushort InvalidMsgLengthCount { get; set; }
        
        /// <summary>
        /// Communications - how many of the sent messages failed to get a response.
        /// </summary>
        public virtual ushort TimeoutCount { get; set; }
        
        /// <summary>
        /// Each status object is created in its initializer so it is never null after construction.
        /// HasAlarm depends on HostStatusByte1 being present.
        /// </summary>
        public virtual HostStatusByte1 HostStatusByte1 { get; set; } = new HostStatusByte1();

        public virtual HostStatusByte2 HostStatusByte2 { get; set; } = new HostStatusByte2();

        /// <summary>
        /// Defaulted to an empty instance so callers can read counts before any data has arrived.
        /// </summary>
        public virtual ProcessAlarmCounts AlarmCounts { get; set; } = new ProcessAlarmCounts();

        /// <summary>
        /// Stored in scaled values.
        /// </summary>
        public virtual double MinScaledValue { get; set; }

        /// <summary>
        /// Stored in scaled values.
        /// </summary>
        public virtual double MaxScaledValue { get; set; }

        /// <summary>
        /// measuredInPercent = ((raw - Zero) * 100) / (Span - Zero)
        /// </summary>
        public virtual ushort LopValue { get; set; }

        /// <summary>
        /// Stored in scaled values.
        /// </summary>
        public virtual uint Cal1Value { get; set; }

        /// <summary>
        /// Stored in scaled values.
        /// </summary>
        public virtual uint Cal2Value { get; set; }

        /// <summary>
        /// Last measured value.
        /// </summary>
        public virtual double LastValue { get; set; }

        /// <summary>
        /// The temperature of the product (generally) or process as reported by the scanner.
        /// This is a scaled value.
        /// </summary>
        public virtual double ProductTemp { get; set; }
    }
}
