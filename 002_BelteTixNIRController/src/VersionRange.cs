/*
 * A closed interval of versions; the default constructor leaves both ends at 0.
 */
namespace BelteTix.NIR.Controller
{
    public class VersionRange : IVersionRange
    {
        public double Min { set; get; }

        public double Max { set; get; }

        public VersionRange()
        {
        }

        public VersionRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public bool IsInRange(double version)
        {
            // Both ends are inclusive: a range of 1.0 to 2.05 accepts both 1.0 and 2.05. If Min is
            // above Max, no version is in range.
            return version >= Min && version <= Max;
        }
    }
}
