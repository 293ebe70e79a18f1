/*
 * Prism pub-sub event that publishes a TallyData object directly as its payload.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleConfig.PubSubEvents
{
    public class NewTallyDataEvent : PubSubEvent<TallyData>
    {
    }
}
