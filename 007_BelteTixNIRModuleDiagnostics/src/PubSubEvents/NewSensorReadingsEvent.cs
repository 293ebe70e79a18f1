/*
 * Prism event that StaticSummaryViewModel uses to hand each SensorReading to subscribers.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class NewSensorReadingsEvent : PubSubEvent<SensorReading>
    {
    }
}
