/*
 * Prism event carrying one channel's calibration results: a setpoint and an actual value for both
 * the low and the high point.
 */
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class UpdateAoCalibrationEvent : PubSubEvent<CalibrationResults>
    {
    }

    public class CalibrationResults
    {
        public int ChannelNo { get; set; }
        public double LowSetpoint { get; set; }
        public double LowActual { get; set; }
        public double HighSetpoint { get; set; }
        public double HighActual { get; set; }
    }
}
