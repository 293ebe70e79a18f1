/*
 * Prism event whose payload pairs a byte AoChannelNo with a double AoValue.
 */
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class ChangeAoCalValueEvent : PubSubEvent<AoOutputArgs>
    {
    }

    public class AoOutputArgs
    {
        public byte AoChannelNo { get; set; }
        public double AoValue { get; set; }
    }
}
