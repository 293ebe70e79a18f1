/*
 * Prism event with no payload; subscribers receive only the notification itself.
 */
using Prism.Events;

namespace BelteTix.NIR.Core.PubSubEvents
{
    public class AlarmEventDetected : PubSubEvent
    {
    }
}
