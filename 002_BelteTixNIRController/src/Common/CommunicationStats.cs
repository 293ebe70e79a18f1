using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Contains communication error and timing statistics.
    /// </summary>
    [Serializable]
    public class CommunicationStats
    {
        /// <summary>
        /// Number of messages transmitted
        /// </summary>
        public virtual UInt16 SentMsgCount { get; set; }
        /// <summary>
        /// Number of good messages received
        /// </summary>
        public virtual UInt16 GoodMsgCount { get; set; }
        /// <summary>
        /// Number of checksum failures
        /// </summary>
        public virtual UInt16 CrcMsgCount { get; set; }
        /// <summary>
        /// Number of messages with an invalid length
        /// </summary>
        public virtual UInt16 InvalidMsgLengthCount { get; set; }
        /// <summary>
        /// Number of timeout messages
        /// </summary>
        public virtual UInt16 TimeoutCount { get; set; }
    }
}
