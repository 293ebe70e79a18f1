/*
 * Holds one snapshot of live process data: both status groups, alarm counts and measured values
 * for the M1 and M2 sets, product temperature, location min and max, 100 location samples and
 * communication statistics. HasAlarm follows AlarmActive and reports false while HostStatusByte1
 * is null.
 */
using System;
using BelteTix.NIR.Controller.Audit;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class SpcDataActual: IAlarmMonitor
    {
        public const int SampleCount = 100;

        public virtual bool HasAlarm { get { return HostStatusByte1?.AlarmActive ?? false; } }

        public virtual HostStatusByte1 HostStatusByte1 { get; set; }

        public virtual HostStatusByte2 HostStatusByte2 { get; set; }

        public virtual ProcessAlarmCounts AlarmCountsM1 { get; set; }

        public virtual ProcessAlarmCounts AlarmCountsM2 { get; set; }

        public virtual ProcessMeasuredValues ProcessValuesM1 { get; set; }

        public virtual ProcessMeasuredValues ProcessValuesM2 { get; set; }

        public virtual Double ProductTemp { get; set; }

        public virtual Int16 MaxLocation { get; set; }

        public virtual Int16 MinLocation { get; set; }

        public virtual Int16[] LocationData { get; set; } = new Int16[SampleCount];

        public virtual CommunicationStats CommunicationStats { get; set; }
    }
}
