/*
 * Defines a Prism pub/sub event whose payload holds int alarm counts for the Lop, high-high, high,
 * low and low-low levels.
 */
using Prism.Events;

namespace BelteTix.WpfUserControls.PubSubEvents
{
    public class NewAlarmCountDataEvent : PubSubEvent<AlarmDataModel>
    {
    }

    public class AlarmDataModel
    {
        public int LopCount { get; set; }
        public int HighHighCount { get; set; }
        public int HighCount { get; set; }
        public int LowCount { get; set; }
        public int LowLowCount { get; set; }
    }
}
