/*
 * Pairs a class configuration with a version range, passing range checks and bounds on to that
 * range.
 */
namespace BelteTix.NIR.Controller
{
    public class MappingByVersion : IVersionRange
    {
        /// <summary>
        /// This must be set before IsInRange, Min or Max is used, because all three read through
        /// it.
        /// </summary>
        public VersionRange VersionRange { get; set; }

        public IClassConfiguration Mapping { get; set; }

        public bool IsInRange(double version)
        {
            return VersionRange.IsInRange(version);
        }

        public double Min
        {
            get
            {
                return VersionRange.Min;
            }
        }

        public double Max
        {
            get
            {
                return VersionRange.Max;
            }
        }
    }
}
