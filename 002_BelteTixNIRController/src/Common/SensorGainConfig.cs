/*
 * Carries a raw sensor gain byte on its own.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class SensorGainConfig
    {
        public virtual Byte SensorGainRaw { get; set; }
    }
}
