/*
 * Holds four serializable status flags: hardware I/O failure, an I/O file directory flag, SD card
 * full and SD card failure. ProductData, SpcDataActual and SystemVariables each carry one of these
 * next to a HostStatusByte1.
 */
using System.Diagnostics.CodeAnalysis;

namespace BelteTix.NIR.Controller.Common
{
    [System.Serializable]
    public class HostStatusByte2
    {
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public virtual bool HardwareIoFailure { get; set; }

        public virtual bool IoFileDirectoryFlag { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public virtual bool SdCardFull { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public virtual bool SdCardFailure { get; set; }
    }
}
