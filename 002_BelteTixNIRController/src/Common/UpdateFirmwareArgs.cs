/*
 * Holds the reboot, overwrite and use-new-firmware flags together with the firmware bytes. Data is
 * null until assigned.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class UpdateFirmwareArgs
    {
        public const int ByteCountPerMsg = 512;

        public virtual Boolean IsReboot { get; set; }

        public virtual Boolean IsOverwrite { get; set; }

        public virtual Boolean IsUseNewFirmware { get; set; }

        public virtual Byte[] Data { get; set; }
    }
}
