/*
 * Combines a major and a minor byte into one decimal version number.
 */
using System;

namespace BelteTix.NIR.Controller
{
    public class ControllerVersion
    {
        public byte MinorVersion { get; set; }

        public byte MajorVersion { get; set; }

        public double Version
        {
            get
            {
                // Minor is read as hundredths: major 2 with minor 5 gives 2.05, and minor 150
                // gives 3.5.
                return Math.Round(MajorVersion + ((double)MinorVersion / 100), 3);
            }
        }  
    }
}
