/*
 * Produces summary statistics from either raw values or a histogram of bin counts. A histogram is
 * expanded lazily, on the first CalcStatistics call, into one value per counted sample placed at
 * its bin's midpoint, and the result is cached in _values. Both forms then go through
 * MathModule.GetStatistics. Invalid histogram data becomes a single NaN value, which GetStatistics
 * turns into all-NaN statistics.
 */
using NLog;
using System;
using System.Collections.Generic;
using BelteTix.NIR.Core.Extensions;
using Microsoft.Win32.SafeHandles;

namespace BelteTix.NIR.Core
{
    public class HistogramHelper
    {
        private static readonly Logger Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the expanded data. It is set by the values constructor, or by the first
        /// CalcStatistics call when built from bins.
        /// </summary>
        private double [] _values;
        private readonly int[] _binCounts;
        private readonly double _binWidth;
        private readonly double _floor;
        /// <summary>
        /// Marks whether _values is ready, so bins are expanded at most once per instance.
        /// </summary>
        private bool _isDataInitialized = false;

        public HistogramHelper(int[] binCounts, double binWidth, double floor)
        {
            _binCounts = binCounts;
            _binWidth = binWidth;
            _floor = floor;
        }
        
        public HistogramHelper(double[] values)
        {
            _values = values;
            _isDataInitialized = true;
        }

        public Statistics CalcStatistics()
        {
            if (!_isDataInitialized)
            {
                _values = ConvertHistogramBinsToDoubleArrayOfValues(_binCounts, _binWidth, _floor);
                _isDataInitialized = true;
            }
            return MathModule.GetStatistics("Histogram", _values);
        }

        /// <summary>
        /// Bin i adds bins[i] copies of i * binWidth + binWidth / 2 + floor. For example, bins {2,
        /// 1} with width 10 and floor 0 give {5, 5, 15}.
        /// </summary>
        private static double[] ConvertHistogramBinsToDoubleArrayOfValues(int[] bins, double binWidth, double floor)
        {
            try
            {
                double totalBinCountsInDouble;
                try
                {
                    totalBinCountsInDouble = bins.SumLong();
                    // The total must fit in an int because it sizes the list, and a negative total
                    // is rejected too. Either case returns {NaN}.
                    if (totalBinCountsInDouble < 0 || totalBinCountsInDouble > int.MaxValue)
                    {
                        if (Log.IsDebugEnabled)
                            Log.Debug( "Invalid histogram data.  Cannot convert to double histogram bin array.");
                        return new double[] { double.NaN };
                    }
                }
                catch (OverflowException)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug("Invalid histogram data.  Cannot convert to double histogram bin array.");
                    return new double[] { double.NaN };
                }

                var values = new List<double>((int)totalBinCountsInDouble);
                // A zero total returns an empty array, which GetStatistics turns into a default
                // Statistics.
                if (totalBinCountsInDouble > 0)
                {
                    for (int binIndex = 0; binIndex < bins.Length; binIndex++)
                    {
                        for (int currentBinCount = 0; currentBinCount < bins[binIndex]; currentBinCount++)
                        {
                            values.Add(binIndex * binWidth + binWidth / 2.0 + floor);
                        }
                    }
                }
                return values.ToArray();
            }
            catch (Exception ex)
            {
                // Any other failure during expansion also returns {NaN} rather than throwing.
                if (Log.IsErrorEnabled)
                    Log.Error(ex, "Cannot convert histogram to double array.");
                return new double[] { double.NaN };
            }
        }
    }
}
