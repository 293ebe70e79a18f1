/*
 * Holds five serializable status flags: system changed, online, alarm active, external sensor
 * present and scan-frame mode. AlarmActive is what the HasAlarm properties of SpcDataActual and
 * SystemVariables read.
 */
using System.Diagnostics.CodeAnalysis;

namespace BelteTix.NIR.Controller.Common
{
    [System.Serializable]
    public class HostStatusByte1
    {
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public virtual bool SystemChanged { get; set; }

        public virtual bool IsOnline { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public virtual bool AlarmActive { get; set; }

        public virtual bool IsExtSensorPresent { get; set; }

        public virtual bool IsScanFrameMode { get; set; }
    }
}
