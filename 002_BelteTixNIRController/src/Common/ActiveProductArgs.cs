/*
 * Groups one set of arguments: byte indexes for a product, a shift and three option labels, plus
 * two free-text notes.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    public class ActiveProductArgs
    {
        public virtual Byte ProductIndex { get; set; }

        public virtual Byte ShiftIndex { get; set; }

        public virtual Byte Option1LabelIndex { get; set; }

        public virtual Byte Option2LabelIndex { get; set; }

        public virtual Byte Option3LabelIndex { get; set; }

        public virtual String Note1 { get; set; }

        public virtual String Note2 { get; set; }
    }
}
