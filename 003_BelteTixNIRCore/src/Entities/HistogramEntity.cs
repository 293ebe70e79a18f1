/*
 * Stores a 100-bin histogram either as comma-separated integer counts (HistogramBins) or as
 * comma-separated double values (HistogramValueStr), and mirrors it into the Bin00 to Bin99
 * properties. Assigning a non-null string parses it through BinData or ValueData and copies the
 * entries into the bins by reflection on their names. Statistics come from HistogramHelper: counts
 * are passed with BinWidth and Floor, while values are passed alone. The result is computed on the
 * first read of any statistic property and then cached. CountBinBuckets sums a half-open range of
 * bins, read back by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BelteTix.NIR.Core.Entities;

public class HistogramEntity
{
    /// <summary>
    /// Number of BinNN properties. It is also the divisor in BinWidth and the length of the
    /// all-zero arrays returned when a string is missing or fails to parse.
    /// </summary>
    public const int BinCount = 100;

    private HistogramHelper? _helper;
    /// <summary>
    /// -1 marks the width as not yet computed; BinWidth recalculates while this field is negative.
    /// </summary>
    private double _binWidth = -1;
    /// <summary>
    /// Stays true after the first computation, so later data or Floor changes need an explicit
    /// RefreshStatistics call to take effect.
    /// </summary>
    private bool _isStatsValid;
    private Statistics _statistics;

    private string? _histogramBins;
    private string? _histogramValueStr;

    /// <summary>
    /// Parsed arrays, filled on the first read of ValueData or BinData and kept afterwards.
    /// </summary>
    private double[]? _valueData;
    private int[]? _binData;
    public HistogramEntity() { }

    public HistogramEntity(int[] binCounts) => ComposeHistogramBinToString(binCounts);

    public HistogramEntity(double[] values) => ComposeHistogramDblDataToString(values);

    /// <summary>
    /// Floor and Ceiling set the range that BinWidth divides; Floor is also handed to
    /// HistogramHelper for count data.
    /// </summary>
    public virtual double Floor { get; set; }
    public virtual double Ceiling { get; set; }
    /// <summary>
    /// Computed lazily and cached: Floor 0 and Ceiling 50 give 50/100 = 0.5, which is kept even if
    /// Floor or Ceiling change later. A negative result, such as when Ceiling is below Floor, fails
    /// the &gt;= 0 check. It is then never cached and is recomputed on each read. Setting a
    /// negative value likewise restores recomputation.
    /// </summary>
    public virtual double BinWidth
    {
        get
        {
            if (_binWidth >= 0) return _binWidth;

            _binWidth = (Ceiling - Floor)/BinCount;
            return _binWidth;
        }
        set => _binWidth = value;
    }

    /// <summary>
    /// True whenever a count string exists, even if a value string is also set; this chooses the
    /// HistogramHelper constructor in RefreshStatistics.
    /// </summary>
    public virtual bool IsHistogramCountData => HistogramBins != null;
    /// <summary>
    /// Assigning a non-null string copies the parsed counts into the bin properties; assigning null
    /// leaves the bins as they are.
    /// </summary>
    protected internal virtual string? HistogramBins
    {
        get => _histogramBins;
        set
        {
            _histogramBins = value;
            if (value != null)
                FillBinProperties(BinData);
        }
    }
    /// <summary>
    /// Same as HistogramBins, but for double values parsed with the invariant culture.
    /// </summary>
    protected internal virtual string? HistogramValueStr
    {
        get => _histogramValueStr;
        set
        {
            _histogramValueStr = value;
            if (value != null)
                FillBinProperties(ValueData);
        }
    }
    /// <summary>
    /// Filled and read only by reflection, using the name "Bin" plus a two-digit index. Renaming
    /// any of these silently stops FillBinProperties and CountBinBuckets from reaching it.
    /// </summary>
    public virtual double Bin00 { get; protected set; }
    public virtual double Bin01 { get; protected set; }
    public virtual double Bin02 { get; protected set; }
    public virtual double Bin03 { get; protected set; }
    public virtual double Bin04 { get; protected set; }
    public virtual double Bin05 { get; protected set; }
    public virtual double Bin06 { get; protected set; }
    public virtual double Bin07 { get; protected set; }
    public virtual double Bin08 { get; protected set; }
    public virtual double Bin09 { get; protected set; }
    public virtual double Bin10 { get; protected set; }
    public virtual double Bin11 { get; protected set; }
    public virtual double Bin12 { get; protected set; }
    public virtual double Bin13 { get; protected set; }
    public virtual double Bin14 { get; protected set; }
    public virtual double Bin15 { get; protected set; }
    public virtual double Bin16 { get; protected set; }
    public virtual double Bin17 { get; protected set; }
    public virtual double Bin18 { get; protected set; }
    public virtual double Bin19 { get; protected set; }
    public virtual double Bin20 { get; protected set; }
    public virtual double Bin21 { get; protected set; }
    public virtual double Bin22 { get; protected set; }
    public virtual double Bin23 { get; protected set; }
    public virtual double Bin24 { get; protected set; }
    public virtual double Bin25 { get; protected set; }
    public virtual double Bin26 { get; protected set; }
    public virtual double Bin27 { get; protected set; }
    public virtual double Bin28 { get; protected set; }
    public virtual double Bin29 { get; protected set; }
    public virtual double Bin30 { get; protected set; }
    public virtual double Bin31 { get; protected set; }
    public virtual double Bin32 { get; protected set; }
    public virtual double Bin33 { get; protected set; }
    public virtual double Bin34 { get; protected set; }
    public virtual double Bin35 { get; protected set; }
    public virtual double Bin36 { get; protected set; }
    public virtual double Bin37 { get; protected set; }
    public virtual double Bin38 { get; protected set; }
    public virtual double Bin39 { get; protected set; }
    public virtual double Bin40 { get; protected set; }
    public virtual double Bin41 { get; protected set; }
    public virtual double Bin42 { get; protected set; }
    public virtual double Bin43 { get; protected set; }
    public virtual double Bin44 { get; protected set; }
    public virtual double Bin45 { get; protected set; }
    public virtual double Bin46 { get; protected set; }
    public virtual double Bin47 { get; protected set; }
    public virtual double Bin48 { get; protected set; }
    public virtual double Bin49 { get; protected set; }
    public virtual double Bin50 { get; protected set; }
    public virtual double Bin51 { get; protected set; }
    public virtual double Bin52 { get; protected set; }
    public virtual double Bin53 { get; protected set; }
    public virtual double Bin54 { get; protected set; }
    public virtual double Bin55 { get; protected set; }
    public virtual double Bin56 { get; protected set; }
    public virtual double Bin57 { get; protected set; }
    public virtual double Bin58 { get; protected set; }
    public virtual double Bin59 { get; protected set; }
    public virtual double Bin60 { get; protected set; }
    public virtual double Bin61 { get; protected set; }
    public virtual double Bin62 { get; protected set; }
    public virtual double Bin63 { get; protected set; }
    public virtual double Bin64 { get; protected set; }
    public virtual double Bin65 { get; protected set; }
    public virtual double Bin66 { get; protected set; }
    public virtual double Bin67 { get; protected set; }
    public virtual double Bin68 { get; protected set; }
    public virtual double Bin69 { get; protected set; }
    public virtual double Bin70 { get; protected set; }
    public virtual double Bin71 { get; protected set; }
    public virtual double Bin72 { get; protected set; }
    public virtual double Bin73 { get; protected set; }
    public virtual double Bin74 { get; protected set; }
    public virtual double Bin75 { get; protected set; }
    public virtual double Bin76 { get; protected set; }
    public virtual double Bin77 { get; protected set; }
    public virtual double Bin78 { get; protected set; }
    public virtual double Bin79 { get; protected set; }
    public virtual double Bin80 { get; protected set; }
    public virtual double Bin81 { get; protected set; }
    public virtual double Bin82 { get; protected set; }
    public virtual double Bin83 { get; protected set; }
    public virtual double Bin84 { get; protected set; }
    public virtual double Bin85 { get; protected set; }
    public virtual double Bin86 { get; protected set; }
    public virtual double Bin87 { get; protected set; }
    public virtual double Bin88 { get; protected set; }
    public virtual double Bin89 { get; protected set; }
    public virtual double Bin90 { get; protected set; }
    public virtual double Bin91 { get; protected set; }
    public virtual double Bin92 { get; protected set; }
    public virtual double Bin93 { get; protected set; }
    public virtual double Bin94 { get; protected set; }
    public virtual double Bin95 { get; protected set; }
    public virtual double Bin96 { get; protected set; }
    public virtual double Bin97 { get; protected set; }
    public virtual double Bin98 { get; protected set; }
    public virtual double Bin99 { get; protected set; }

    /// <summary>
    /// With neither string set, the value path is taken and the helper receives 100 zeros from
    /// ToDblArray.
    /// </summary>
    public void RefreshStatistics()
    {
        // The helper is built again on each call, so statistics follow the current data, width
        // and floor.
        _helper = IsHistogramCountData
                        ? new HistogramHelper(ToIntArray(), BinWidth, Floor)
                        : new HistogramHelper(ToDblArray());


        _statistics = _helper.CalcStatistics();
        _isStatsValid = true;
    }

    public virtual double Mean
    {
        get
        {
            // Each statistic getter computes all statistics on first use and then serves the
            // cached Statistics value.
            if (!_isStatsValid) RefreshStatistics();

            return _statistics.Mean;
        }
    }

    public virtual double StdDev
    {
        get
        {
            if (!_isStatsValid) RefreshStatistics();

            return _statistics.StdDev;
        }
    }

    public virtual double Min
    {
        get
        {
            if (!_isStatsValid) RefreshStatistics();

            return _statistics.Min;
        }
    }

    public virtual double Max
    {
        get
        {
            if (!_isStatsValid) RefreshStatistics();

            return _statistics.Max;
        }
    }

    public virtual double Median
    {
        get
        {
            if (!_isStatsValid) RefreshStatistics();

            return _statistics.Median;
        }
    }

    public virtual int Count
    {
        get
        {
            if (!_isStatsValid) RefreshStatistics();

            return _statistics.Count;
        }
    }

    /// <summary>
    /// Null while no value string is set; an empty or unparsable string yields 100 zeros rather
    /// than null.
    /// </summary>
    public virtual double[]? ValueData
    {
        get
        {
            if (HistogramValueStr == null) return null;

            return _valueData ??= ToDblArray();
        }
    }

    /// <summary>
    /// Same rule for counts: null without a count string, otherwise parsed once and cached.
    /// </summary>
    public virtual int[]? BinData
    {
        get
        {
            if (HistogramBins == null) return null;

            return _binData ??= ToIntArray();
        }
    }

    /// <summary>
    ///     Counts the bin buckets between the specified low and high setpooints (ge low setpoint bucket and lt high setpoint)
    /// </summary>
    /// <param name="geLowSp">greater than or equal to low setpoint bucket</param>
    /// <param name="ltHighSp">less than high setpoint bucket</param>
    /// <returns>The sum of bucket counts between the specified setpoints</returns>
    public int CountBinBuckets(int geLowSp, int ltHighSp)
    {
        var total = 0;
        var t = typeof(HistogramEntity);
        // Half-open range: 10 and 20 sum Bin10 through Bin19, and a low bound at or above the high
        // bound returns 0.
        for (var i = geLowSp; i < ltHighSp; i++)
        {
            var name = "Bin" + i.ToString("00");
            var pi = t.GetProperty(name);
            // Indexes without a property, such as negatives ("-01") or 100 and above, are skipped
            // rather than failing.
            if (pi == null) continue;

            // Bins hold doubles, so each is rounded to the nearest integer with halves going to
            // even: value data of 2.5 adds 2.
            total += Convert.ToInt32(pi.GetValue(this, null));
        }

        return total;
    }

    /// <summary>
    ///     Counts the bin buckets between the specified low and high setpooints (ge low setpoint bucket and lt high setpoint)
    /// </summary>
    /// <param name="geLowSp">greater than or equal to low setpoint bucket</param>
    /// <param name="ltHighSp">less than high setpoint bucket</param>
    /// <returns>The sum of bucket counts between the specified setpoints</returns>
    public int CountBinBuckets(double geLowSp, double ltHighSp)
    {
        // Both bounds round up, so 9.2 and 19.5 become 10 and 20 and include Bin10 through Bin19.
        // A NaN or out-of-range bound makes Convert.ToInt32 throw OverflowException.
        var low = Convert.ToInt32(Math.Ceiling(geLowSp));
        var high = Convert.ToInt32(Math.Ceiling(ltHighSp));

        return CountBinBuckets(low, high);
    }

    private void ComposeHistogramBinToString(IEnumerable<int> values)
    {
        // Joined with invariant-culture formatting; assigning the property then fills the bins.
        var array = Array.ConvertAll(values.ToArray(), i => i.ToString(CultureInfo.InvariantCulture));
        HistogramBins = string.Join(",", array);
    }

    private void ComposeHistogramDblDataToString(IEnumerable<double> values)
    {
        var array = Array.ConvertAll(values.ToArray(), i => i.ToString(CultureInfo.InvariantCulture));
        HistogramValueStr = string.Join(",", array);
    }

    private void FillBinProperties<T>(T[] values)
    {
        var t = GetType();
        // Only indexes below both 100 and the array length are set. For example, 60 values fill
        // Bin00 to Bin59 and leave Bin60 to Bin99 unchanged, and values past the hundredth are
        // ignored.
        for (var binIdx = 0; binIdx < BinCount; binIdx++)
            if (binIdx <= values.Length - 1)
            {
                // A value the reflection call cannot assign is skipped by the empty catch, leaving
                // that bin unchanged.
                try
                {
                    var binName = "Bin" + binIdx.ToString("00");
                    t.GetProperty(binName)?.SetValue(this, values[binIdx], null);
                }
                catch (Exception) { }
            }
    }

    private double[] ToDblArray()
    {
        // Null or empty input gives 100 zeros. A single unparsable entry, as in "1.5,abc", makes
        // the whole result 100 zeros.
        if (string.IsNullOrEmpty(HistogramValueStr)) return new double[BinCount];

        double[] arr;
        try
        {
            // ReSharper disable once PossibleNullReferenceException
            arr = Array.ConvertAll(HistogramValueStr.Split(','), s => double.Parse(s, CultureInfo.InvariantCulture));
        }
        catch (Exception)
        {
            arr = new double[BinCount];
        }

        return arr;
    }

    private int[] ToIntArray()
    {
        // Same fallbacks as ToDblArray, applied to the count string.
        if (string.IsNullOrEmpty(HistogramBins)) return new int[BinCount];

        int[] arr;
        try
        {
            // ReSharper disable once PossibleNullReferenceException
            arr = Array.ConvertAll(HistogramBins.Split(','), int.Parse);
        }
        catch (Exception)
        {
            arr = new int[BinCount];
        }

        return arr;
    }

    /// <summary>
    /// Returns the count string, which is null for value-only or empty histograms.
    /// </summary>
    public override string ToString() => HistogramBins!;
}
