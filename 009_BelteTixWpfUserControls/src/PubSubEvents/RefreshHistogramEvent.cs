/*
 * A Prism event that passes HistogramArgs payloads to the subscribers that show histogram
 * statistics.
 */
using Prism.Events;

using BelteTix.WpfUserControls.Models;

namespace BelteTix.WpfUserControls.PubSubEvents
{
    public class RefreshHistogramEvent : PubSubEvent<HistogramArgs>
    {
    }
}
