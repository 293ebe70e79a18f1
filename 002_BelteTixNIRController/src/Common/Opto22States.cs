/*
 * Holds sixteen on/off states, Dio00 to Dio15, one Boolean per point, numbered from zero so that
 * Dio15 is the sixteenth.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class Opto22States
    {
        public virtual Boolean Dio00 { get; set; }

        public virtual Boolean Dio01 { get; set; }

        public virtual Boolean Dio02 { get; set; }

        public virtual Boolean Dio03 { get; set; }

        public virtual Boolean Dio04 { get; set; }

        public virtual Boolean Dio05 { get; set; }

        public virtual Boolean Dio06 { get; set; }

        public virtual Boolean Dio07 { get; set; }

        public virtual Boolean Dio08 { get; set; }

        public virtual Boolean Dio09 { get; set; }

        public virtual Boolean Dio10 { get; set; }

        public virtual Boolean Dio11 { get; set; }

        public virtual Boolean Dio12 { get; set; }

        public virtual Boolean Dio13 { get; set; }

        public virtual Boolean Dio14 { get; set; }

        public virtual Boolean Dio15 { get; set; }
    }
}
