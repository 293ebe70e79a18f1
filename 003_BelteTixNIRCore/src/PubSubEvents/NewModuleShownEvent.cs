/*
 * Prism event with a string payload. Its ViewName property is separate from the published payload.
 */
using Prism.Events;

namespace BelteTix.NIR.Core.PubSubEvents
{
    public class NewModuleShownEvent : PubSubEvent<string>
    {
        public string ViewName { get; set; }
    }
}
