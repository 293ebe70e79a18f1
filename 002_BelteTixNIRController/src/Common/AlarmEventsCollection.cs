using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// An array of Alarm events
    /// </summary>
    [Serializable]
    public class AlarmEventsCollection
    {
        public AlarmEventsCollection()
        {
            // Starts with 50 null slots; the reply decoder fills them in.
            AlarmEvents = new AlarmEvent[50];
        }

        public virtual AlarmEvent[] AlarmEvents {get; set; }
    }
}
