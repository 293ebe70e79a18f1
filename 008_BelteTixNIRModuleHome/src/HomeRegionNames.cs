/*
 * Holds three name strings and one array listing them in the same order.
 */
using System;

namespace BelteTix.NIR.ModuleHome
{
    public class HomeRegionNames
    {
        public static String HomeMainRegion = "HomeMainRegion";
        public static String SpcRegion = "SpcRegion";
        public static String HistRegion = "HistRegion";

        /// <summary>
        /// Filled from the fields at type initialization, so reassigning a field later leaves this
        /// array unchanged.
        /// </summary>
        public static readonly string[] Regions =
        {
            HomeMainRegion,
            SpcRegion,
            HistRegion
        };
    }

}
