/*
 * Immutable value type holding a labelled summary of a data set. The constructor stores all seven
 * values, and read-only properties expose them. default(Statistics) has count zero, zero values
 * and a null label, which is what MathModule.GetStatistics returns for empty input.
 */
namespace BelteTix.NIR.Core
{
    public struct Statistics
    {
        private readonly double _mean;
        private readonly double _stdDev;
        private readonly double _max;
        private readonly double _min;
        private readonly double _median;
        private readonly int _count;
        private readonly string _label;

        public Statistics(string label, int count, double mean, double stdDev, double max, double min, double median)
        {
            _mean = mean;
            _stdDev = stdDev;
            _max = max;
            _min = min;
            _count = count;
            _label = label;
            _median = median;
        }

        public int Count => _count;

        public double Mean => _mean;
        
        public double Median => _median;

        public double StdDev => _stdDev;

        public double Min => _min;

        public double Max => _max;

        public string Label => _label;
    }
}
