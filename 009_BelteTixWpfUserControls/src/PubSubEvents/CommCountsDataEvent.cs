/*
 * Defines a Prism pub/sub event whose payload holds communication counters for sent, good, CRC,
 * invalid-length and timed-out messages. Each counter is a ushort.
 */
using Prism.Events;

namespace BelteTix.WpfUserControls.PubSubEvents
{
    public class CommCountsDataEvent : PubSubEvent<CommCounts>
    {
    }

    public class CommCounts
    {
        public ushort SentMsgCount { get; set; }
        public ushort GoodMsgCount { get; set; }
        public ushort CrcMsgCount { get; set; }
        public ushort InvalidMsgLengthCount { get; set; }
        public ushort TimeoutCount { get; set; }
    }
}
