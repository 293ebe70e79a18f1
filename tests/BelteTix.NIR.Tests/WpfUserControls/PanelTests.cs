/*
 * Feeds the shared WpfUserControls panels through one EventAggregator and checks what each view
 * model shows. The panels covered are communication counts and ratios, constituent statistics from
 * SPC or histogram data, alarm counts, and the data-grid toolbar's paging and commands. Each test
 * builds its own panels, and xUnit makes a fresh instance per test, so no subscription carries
 * over between tests.
 */
using System.Collections.Generic;
using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.PubSubEvents;
using BelteTix.WpfUserControls.ViewModels;
using Prism.Commands;
using Prism.Events;
using Xunit;
using static BelteTix.WpfUserControls.ViewModels.ConstituentValueViewModel;

namespace BelteTix.NIR.Tests.WpfUserControls
{
    /// <summary>
    /// The shared panels, each fed through the real event aggregator as the modules feed them.
    /// </summary>
    public class PanelTests
    {
        private readonly EventAggregator _events = new EventAggregator();

        [Fact]
        public void CommStatisticsShowCountsAndRatiosToSent()
        {
            var panel = new CommStatisticsHorzViewModel(_events);
            var counts = _events.GetEvent<CommCountsDataEvent>();

            counts.Publish(new CommCounts { SentMsgCount = 200, GoodMsgCount = 50, CrcMsgCount = 4, InvalidMsgLengthCount = 2, TimeoutCount = 10 });
            Assert.Equal((200, 50, 4, 2, 10), (panel.TxCount, panel.RxCount, panel.CrcCount, panel.LengthErrCount, panel.TimeoutCount));
            // Each ratio is a count over SentMsgCount: 50/200 = 0.25, 4/200 = 0.02, 2/200 = 0.01,
            // 10/200 = 0.05, and sent over itself is 1.0.
            Assert.Equal((1.0, 0.25, 0.02, 0.01, 0.05), (panel.TxPercent, panel.RxPercent, panel.CrcPercent, panel.LengthErrPercent, panel.TimeoutPercent));

            // With SentMsgCount left at 0, the ratios come out 0 rather than a division by zero.
            counts.Publish(new CommCounts { GoodMsgCount = 3 });
            Assert.Equal((0.0, 0.0), (panel.TxPercent, panel.RxPercent));

            // Destroy unsubscribes the panel, so the later count of 7 leaves TxCount at the 0 from
            // the previous message.
            panel.Destroy();
            counts.Publish(new CommCounts { SentMsgCount = 7 });
            Assert.Equal(0, panel.TxCount);
        }

        [Fact]
        public void ConstituentValueTakesStatisticsFromTheChosenSource()
        {
            var spc = new ConstituentValueViewModel(_events);
            spc.Initialize(CalcStatsMethod.SpcData);
            var histogram = new ConstituentValueViewModel(_events);
            histogram.Initialize(CalcStatsMethod.HistogramData);

            // Both panels receive every event, and Initialize decides whether a panel takes its
            // statistics from RefreshSpcStatsEvent or RefreshHistogramEvent.
            _events.GetEvent<NewRecentDataEvent>().Publish(new RecentDataModel { RecentData = 12.5 });
            _events.GetEvent<RefreshSpcStatsEvent>().Publish(new SpcStatsArgs(new[] { 2.0, 4.0, 6.0 }));
            var bins = new int[100];
            bins[10] = 2;
            bins[20] = 2;
            // 100 bins over 0 to 50 are 0.5 wide, so bins 10 and 20 each hold two values at their
            // centres, 5.25 and 10.25.
            _events.GetEvent<RefreshHistogramEvent>().Publish(new HistogramArgs(0, 50, bins));

            Assert.Equal(12.5, spc.LastData);
            // For the SPC data the mean is 4 and the squared deviations sum to 4 + 0 + 4 = 8.
            // Dividing by n − 1 = 2 gives 4, so StdDev is 2.0.
            Assert.Equal((6.0, 2.0, 4.0, 2.0), (spc.Max, spc.Min, spc.Mean, spc.StdDev));
            // For the histogram, 5.25, 5.25, 10.25 and 10.25 have mean 7.75 and each deviates by
            // 2.5. Dividing the squared deviations by the count of 4 gives StdDev 2.5.
            Assert.Equal((10.25, 5.25, 7.75, 2.5), (histogram.Max, histogram.Min, histogram.Mean, histogram.StdDev));

            // Here N2 for the last value sets the statistics format to N3.
            spc.ChangeLastValueFormatCmd.Execute("N2");
            Assert.Equal(("N2", "N3"), (spc.LastDataContentStringFormat, spc.StatsContentStringFormat));
        }

        [Fact]
        public void AlarmCountsFollowTheLatestMessage()
        {
            var panel = new HistogramAlarmCountsViewModel(_events);

            _events.GetEvent<NewAlarmCountDataEvent>().Publish(new AlarmDataModel { LopCount = 1, HighHighCount = 2, HighCount = 3, LowCount = 4, LowLowCount = 5 });

            Assert.Equal((1, 2, 3, 4, 5), (panel.LopCount, panel.HighHighCount, panel.HighCount, panel.LowCount, panel.LowLowCount));
        }

        [Fact]
        public void ToolbarPagesWithinThePageCountAndRunsTheRegisteredCommands()
        {
            var toolbar = new DataGridNavToolbarViewModel(new Dictionary<string, string> { { "ControllerName", "Controller" }, { "DateStart", "Start Date" } });
            var pagesShown = new List<int>();
            var searches = 0;
            // IndexChangedCmd and SearchCmd run their registered child commands, so these record
            // each page shown and each search.
            toolbar.IndexChangedCmd.RegisterCommand(new DelegateCommand(() => pagesShown.Add(toolbar.PageIndex)));
            toolbar.SearchCmd.RegisterCommand(new DelegateCommand(() => searches++));

            // FieldName starts at ControllerName, the first key in the dictionary passed in.
            Assert.Equal("ControllerName", toolbar.FieldName);
            Assert.Equal(("Ascending", "Descending"), (toolbar.SortOrder[true], toolbar.SortOrder[false]));

            toolbar.PageCount = 3;
            // Setting PageIndex itself runs IndexChangedCmd, recording page 1. Pages run from 1 to
            // PageCount, so MovePrevious is disabled at 1 and MoveNext at 3.
            toolbar.PageIndex = 1;
            Assert.False(toolbar.MovePreviousCmd.CanExecute());
            toolbar.MoveNextCmd.Execute();
            toolbar.MoveLastCmd.Execute();
            Assert.False(toolbar.MoveNextCmd.CanExecute());
            toolbar.MovePreviousCmd.Execute();
            toolbar.MoveFirstCmd.Execute();
            toolbar.SearchCmd.Execute(null);

            // Next, Last, Previous and First move through 1 → 2 → 3 → 2 → 1, and each move is
            // recorded.
            Assert.Equal(new[] { 1, 2, 3, 2, 1 }, pagesShown);
            Assert.Equal(1, searches);
        }
    }
}
