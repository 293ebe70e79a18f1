/*
 * Holds controller-wide state: status groups, controller name, motor RPM, product count and
 * current product index, location limits, external-trigger flag and scan-frame flag.
 * IsScanFrameMode here is stored separately from HostStatusByte1.IsScanFrameMode, so setting one
 * does not change the other.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BelteTix.NIR.Controller.Audit;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class SystemVariables : IAlarmMonitor
    {
        public const byte MaxProductIndex = 80;

        public virtual HostStatusByte1 HostStatusByte1 { get; set; }

        public virtual HostStatusByte2 HostStatusByte2 { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public virtual String ControllerName { get; set; }

        public virtual UInt16 MotorRpm { get; set; }

        public virtual Byte ProductCount { get; set; }

        public virtual Byte CurrentProductIndex { get; set; }

        public virtual Int16 LocationMin { get; set; }

        public virtual Int16 LocationMax { get; set; }

        public virtual Boolean IsExtTrigger { get; set; }

        public virtual bool IsScanFrameMode { get; set; }

        /// <summary>
        /// Reports false while HostStatusByte1 is null, so a freshly constructed instance never
        /// signals an alarm.
        /// </summary>
        public virtual bool HasAlarm { get { return HostStatusByte1?.AlarmActive ?? false; } }
    }
}
