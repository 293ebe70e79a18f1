/*
 * A Prism event that publishes a raw double array, from which a subscriber computes minimum,
 * maximum, mean and standard deviation.
 */
using Prism.Events;

namespace BelteTix.WpfUserControls.PubSubEvents
{
    public class RefreshSpcStatsEvent : PubSubEvent<SpcStatsArgs>
    {
    }

    public class SpcStatsArgs
    {
        public SpcStatsArgs(double[] data)
        {
            Data = data;
        }

        public double[] Data { get; set; }
    }
}
