/*
 * Holds the string keys for the diagnostics module's view regions, which the module setup uses to
 * place views into them.
 */
namespace BelteTix.NIR.ModuleDiagnostics
{
    public class DiagRegionNames
    {
        public DiagRegionNames()
        {
        }
        public static string DiagMainRegion= "DiagMainRegion";
        public static string DiagLeftRegion = "DiagLeftRegion";
        /// <summary>
        /// The three Static keys each get a view attached automatically when their region is
        /// created.
        /// </summary>
        public static string StaticSignalsRegion = "StaticSignalsRegion";
        public static string StaticHealthRegion = "StaticHealthRegion";
        public static string StaticCommsRegion = "StaticCommsRegion";
    }
}
