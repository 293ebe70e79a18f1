/*
 * Defines a Prism event that publishes the latest reading, whether a temperature sensor is
 * present, and its temperature value.
 */
using Prism.Events;

namespace BelteTix.WpfUserControls.PubSubEvents
{
    public class NewRecentDataEvent : PubSubEvent<RecentDataModel>
    {
    }

    public class RecentDataModel
    {
        public double RecentData { get; set; }
        public bool IsTempSensorPresent { get; set; }
        public double TempValue { get; set; }
    }
}
