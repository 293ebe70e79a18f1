using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Holds the run start and end indexes. These two indexes represent a range, and they rotate.
    /// Run Start index points to the first available run slot. Having an int as the start and index means that we need to
    /// use two shorts to communicate this info. They are the Start Primary and End. There is a Secondary/overflow byte as well
    /// that is used to indicate when the Primary start value is too big to fit in a short.
    /// </summary>
    public class RunIndexes
    {
        /// <summary>
        /// Indexes wrap within 0 to 3908, which is 3909 slots.
        /// </summary>
        public const Int32 MaxRunIndex = 3908;

        public virtual Int16 RunStartPrimaryIndex { get; set; }
        /// <summary>
        /// An Int16 tops out at 32767, which holds every index up to MaxRunIndex.
        /// </summary>
        public virtual Int16 RunStartSecondaryIndex { get; set; }

        public virtual Int16 RunEndIndex { get; set; }

        /// <summary>
        /// Total count of runs available between PrimaryIndex and EndIndex. doesn't include the End index.
        /// </summary>
        public virtual Int32 RunPrimaryCount
        {
            get
            {
                // When the start is past the end, the range wraps through MaxRunIndex. For
                // example, a start of 3900 and an end of 5 gives 3908 - 3900 + 5 + 1 = 14.
                if (RunStartPrimaryIndex > RunEndIndex)
                {
                    return MaxRunIndex - RunStartPrimaryIndex + RunEndIndex + 1;
                }
                else
                {
                    // Equal start and end give 0, so a full ring is not distinguished from an
                    // empty one.
                    return RunEndIndex - RunStartPrimaryIndex;
                }
            }
        }

        public virtual Int32 RunSecondaryCount
        {
            get
            {
                // Uses the same wrap rule as RunPrimaryCount, applied from the secondary start.
                if (RunStartSecondaryIndex > RunEndIndex)
                {
                    return (MaxRunIndex - RunStartSecondaryIndex + RunEndIndex + 1);
                }
                else
                {
                    return RunEndIndex - RunStartSecondaryIndex;
                }

            }
        }
    }
}
