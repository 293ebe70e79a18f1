/*
 * Prism event carrying an Rs485Address and a Gain byte, which StaticSummaryViewModel writes to
 * that sensor.
 */
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class ChangeSensorGainEvent : PubSubEvent<SensorGainArgs>
    {
    }

    public class SensorGainArgs
    {
        public byte Rs485Address { get; set; }
        public byte Gain { get; set; }
    }
}
