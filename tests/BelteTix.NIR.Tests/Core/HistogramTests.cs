/*
 * Checks HistogramEntity statistics from bin counts, where each count sits at its bin centre, and
 * from raw values.
 */
using BelteTix.NIR.Core.Entities;
using Xunit;

namespace BelteTix.NIR.Tests.Core
{
    public class HistogramTests
    {
        [Fact]
        public void BinCountsGiveStatisticsOfTheBinCentres()
        {
            var bins = new int[100];
            bins[10] = 2;
            bins[20] = 2;
            // 100 bins over 0 to 50 are 0.5 wide, so bins 10 and 20 stand for centres 5.25 and
            // 10.25, and the mean is 7.75.
            var histogram = new HistogramEntity(bins) { Floor = 0, Ceiling = 50 };

            Assert.Equal(4, histogram.Count);
            Assert.Equal(7.75, histogram.Mean, 6);
            Assert.Equal(5.25, histogram.Min, 6);
            Assert.Equal(10.25, histogram.Max, 6);
            // Every value lies 2.5 from the mean, so 2.5 is the population deviation, not the
            // sample one.
            Assert.Equal(2.5, histogram.StdDev, 6);
        }

        [Fact]
        public void RefreshedStatisticsFollowTheNewFloorAndBinWidth()
        {
            var bins = new int[100];
            bins[10] = 2;
            bins[20] = 2;
            var histogram = new HistogramEntity(bins) { Floor = 0, Ceiling = 50 };
            Assert.Equal(7.75, histogram.Mean, 6);

            histogram.Floor = 10;
            histogram.BinWidth = 1;
            histogram.RefreshStatistics();

            // With floor 10 and width 1 the centres become 20.5 and 30.5, giving a mean of 25.5.
            Assert.Equal(25.5, histogram.Mean, 6);
            Assert.Equal(20.5, histogram.Min, 6);
        }

        [Fact]
        public void RawValuesGiveTheirOwnStatistics()
        {
            var histogram = new HistogramEntity(new[] { 1.0, 2.0, 6.0 });

            Assert.Equal(3, histogram.Count);
            Assert.Equal(3.0, histogram.Mean, 6);
            Assert.Equal(2.0, histogram.Median, 6);
            Assert.Null(histogram.BinData);
        }

        [Fact]
        public void BinTotalPastIntRangeGivesNaNStatistics()
        {
            var bins = new int[100];
            bins[0] = int.MaxValue;
            bins[1] = int.MaxValue;
            var histogram = new HistogramEntity(bins) { Floor = 0, Ceiling = 50 };

            // Two int.MaxValue counts sum past int range, and the statistics come out NaN.
            Assert.True(double.IsNaN(histogram.Mean));
        }
    }
}
