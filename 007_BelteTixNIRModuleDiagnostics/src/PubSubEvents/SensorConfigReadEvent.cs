/*
 * Prism event that StaticSummaryViewModel publishes after a first read, carrying the sensor
 * configuration and whether that sensor supports extended data; the flag defaults to false when
 * omitted.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class SensorConfigReadEvent : PubSubEvent<SensorConfigReadEventArgs>
    {
        
    }

    public class SensorConfigReadEventArgs
    {
        public SensorConfigReadEventArgs(SensorConfiguration sensorConfiguration, bool supportsExtendedData = false)
        {
            SupportsExtendedData = supportsExtendedData;
            SensorConfiguration = sensorConfiguration;
        }

        public bool SupportsExtendedData { get; set; }
        public SensorConfiguration SensorConfiguration { get; set; }
    }
}
