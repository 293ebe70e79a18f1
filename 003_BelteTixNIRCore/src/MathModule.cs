/*
 * Static descriptive statistics over arrays: mean, population variance and standard deviation, a
 * single-pass sample standard deviation, min, max, median, and the mean and spread of a histogram
 * whose bucket index is the value. GetStatistics bundles these into a Statistics value. It returns
 * a default for an empty array and all-NaN statistics when any value is NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteTix.NIR.Core
{
    public static class MathModule
    {
        /// <summary>
        /// An empty array gives 0 / 0, which is NaN.
        /// </summary>
        public static double GetAverage(double[] data)
        {
            return data.Sum() / data.Length;
        }

        /// <summary>
        /// Population variance, dividing by n rather than n - 1. For {1, 3}: the mean is 2, the
        /// squared deviations sum to 2, and 2 / 2 = 1.
        /// </summary>
        public static double GetVariance(double[] data)
        {
            var length = data.Length;
            var avg = GetAverage(data);
            double variance = 0;
            for (int i = 0; i < data.Length; i++)
                variance += Math.Pow(data[i] - avg, 2);
            variance /= length;
            return variance;
        }

        /// <summary>
        /// Welford's single-pass method with the sample divisor n - 1, so results differ from
        /// GetStdDev. For {1, 3}: m2 ends at 2, giving sqrt(2 / 1) ≈ 1.414, where GetStdDev gives
        /// 1. Fewer than two values return 0.
        /// </summary>
        public static double GetFastStdDev(IEnumerable<double> values)
        {
            var count = 0;
            double mean = 0;
            double m2 = 0;
            double stdDev=0;

            foreach (var x in values)
            {
                count++;
                var delta = x - mean;
                mean += delta / count;
                m2 += delta * (x - mean);
            }

            if (count > 1)
            {
                stdDev = Math.Sqrt(m2 / (count - 1));
            }
            return stdDev;
        }

        public static double GetStdDev(double[] data)
        {
            return Math.Sqrt(GetVariance(data));
        }

        /// <summary>
        /// Treats each bucket index as a value weighted by its count, with a population divisor.
        /// Buckets that are all zero give 0 / 0, which is NaN.
        /// </summary>
        public static double GetMcHistogramStdDev(int[] buckets)
        {
            var avg = GetMcHistogramAverage(buckets);
            double top = 0;
            double obs = 0;
            for (int k = 0; k < buckets.Length; k++)
            {
                var y = buckets[k];
                obs += y;
                top += Math.Pow(k - avg, 2) * y;
            }
            double mcSign = Math.Sqrt(top / obs);
            return mcSign;
        }

        /// <summary>
        /// Example: buckets {0, 2, 2} give a weighted sum of 0 + 2 + 4 = 6 over 4 observations,
        /// which is 1.5.
        /// </summary>
        public static double GetMcHistogramAverage(int[] buckets)
        {
            int obsCount = 0;
            double weightedSum = 0.0;
            for (int i = 0; i < buckets.Length; ++i)
            {
                weightedSum += (double)i * (double)buckets[i];
                obsCount += buckets[i];
            }
            double avg = weightedSum / (double)obsCount;
            return avg;
        }

        /// <summary>
        /// Returns double.MinValue for an empty array.
        /// </summary>
        public static double GetMax(double[] data)
        {
            var max = double.MinValue;
            foreach (var value in data)
                if (value > max) max = value;
            return max;
        }

        /// <summary>
        /// Copies the ints to doubles, reuses the double overload, and casts the result back to
        /// int.
        /// </summary>
        public static int GetMax(int[] data)
        {
            return (int) GetMax(ConvertDbltoInt(data));
        }

        /// <summary>
        /// Returns double.MaxValue for an empty array.
        /// </summary>
        public static double GetMin(double[] data)
        {
            var min = double.MaxValue;
            foreach (var value in data)
                if (value < min) min = value;
            return min;
        }

        /// <summary>
        /// Sorts a clone, so the caller's array keeps its order. An even length averages the two
        /// middle values: {4, 1, 3, 2} sorts to 1, 2, 3, 4, giving (3 + 2) / 2 = 2.5. An empty
        /// array fails on indexing, which is why GetStatistics checks the length first.
        /// </summary>
        public static double GetMedian(double[] data)
        {
            var tempData = (double[])data.Clone();
            Array.Sort(tempData);
            var middle = tempData.Length;
            var index = middle / 2;
            return  middle % 2 == 0 ? (tempData[index] + tempData[index - 1]) / 2 : tempData[index];
        }

        public static Statistics GetStatistics(string label, double[] data)
        {
            // Empty input returns default(Statistics): count 0, all values zero and a null label.
            if (data.Length == 0) return new Statistics();
            if (data.Any(val => double.IsNaN(val)))
                return CreateNaNStatistics();

            return new Statistics(label,
                                    data.Length,
                                    GetAverage(data),
                                    GetStdDev(data),
                                    GetMax(data),
                                    GetMin(data), 
                                    GetMedian(data));
        }

        /// <summary>
        /// Copies each int into a new double array of the same length.
        /// </summary>
        private static double[] ConvertDbltoInt(int[] data)
        {
            var newData = new double[data.Length];
            for (var i = 0; i < data.Length; i++) newData[i] = data[i];
            return newData;
        }

        /// <summary>
        /// Uses the label "NaN" and count 0, so callers can't tell how many values were given.
        /// </summary>
        private static Statistics CreateNaNStatistics()
        {
            return new Statistics("NaN", 0, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
        }
    }
}
