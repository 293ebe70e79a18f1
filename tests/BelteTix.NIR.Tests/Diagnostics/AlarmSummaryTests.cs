/*
 * Drives the alarm summary view model against the shared test database. Five alarms, each with a
 * different level and category pair, are written and the summary pages them two at a time. The
 * filter flyout then narrows the list by level and category and, with nothing ticked, widens it to
 * every alarm again. A second test gives the summary an unreachable session factory and checks
 * that the failure is published once as an ExceptionRaisedEvent and that loading still finishes.
 * UiThread runs the view model's posted continuations until IsRefreshing clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.ModuleDiagnostics.ViewModels;
using BelteTix.NIR.Tests.Database;
using NHibernate;
using Xunit;

namespace BelteTix.NIR.Tests.Diagnostics
{
    [Collection(DatabaseCollection.Name)]
    public class AlarmSummaryTests
    {
        private readonly DatabaseFixture _db;

        public AlarmSummaryTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void AlarmsArePagedAndFilteredByLevelAndCategory()
        {
            using (var session = _db.SessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                // All alarm rows are deleted first, so the page counts depend only on the five
                // saved here.
                session.Delete("from AlarmEventEntity");
                foreach (var (level, category) in new[] { (AlarmLevel.Critical, AlarmCategory.Motor), (AlarmLevel.Warning, AlarmCategory.Motor),
                    (AlarmLevel.Warning, AlarmCategory.Lamp), (AlarmLevel.Error, AlarmCategory.Power), (AlarmLevel.Information, AlarmCategory.General) })
                    session.Save(new AlarmEventEntity { AlarmLevel = level, AlarmCategory = category, AlarmMessage = $"{level} {category}", TimestampUtc = DateTime.UtcNow });
                transaction.Commit();
            }
            var ui = new DiagnosticsUi();
            // The filter flyout is resolved by navigation name, so its view model must be
            // registered before SearchCmd opens it.
            ui.RegisterForNavigation<AlarmFilterViewModel>("AlarmFilter");
            var thread = new UiThread();
            var summary = new AlarmSummaryViewModel(new SqlService(_db.SessionFactory), ui.Flyouts, ui.Events);

            // Setting PageSize starts a load; five alarms at two a page give page 1 of 3 with two
            // rows.
            thread.Run(() => summary.PageSize = 2, () => !summary.IsRefreshing);
            Assert.Equal((1, 3, 2), (summary.PageIndex, summary.PageCount, summary.AlarmLogs.Count));
            // The last page holds the fifth alarm alone, and MoveNext is disabled there.
            thread.Run(summary.MoveLastCmd.Execute, () => !summary.IsRefreshing);
            Assert.Single(summary.AlarmLogs);
            Assert.False(summary.MoveNextCmd.CanExecute());

            summary.SearchCmd.Execute();
            var filter = ui.OpenFlyout<AlarmFilterViewModel>();
            Assert.Equal(("Filter Alarms", true), (filter.Header, filter.IsOpen));
            // The level choices are the AlarmLevel names, compared without regard to order.
            Assert.Equal(Enum.GetNames(typeof(AlarmLevel)).OrderBy(x => x), filter.Levels.Select(x => x.CategoryName).OrderBy(x => x));
            // Warning and Motor ticked together match only one alarm, and paging resets to page 1
            // of 1.
            filter.Levels.Single(x => x.CategoryName == "Warning").IsSelected = true;
            filter.Categories.Single(x => x.CategoryName == "Motor").IsSelected = true;
            thread.Run(filter.FilterCmd.Execute, () => !summary.IsRefreshing);
            Assert.Equal(("Warning Motor", 1, 1), (summary.AlarmLogs.Single().AlarmMessage, summary.PageIndex, summary.PageCount));

            // Nothing ticked: every alarm again.
            foreach (var choice in filter.Levels.Concat(filter.Categories))
                choice.IsSelected = false;
            thread.Run(filter.FilterCmd.Execute, () => !summary.IsRefreshing);
            Assert.Equal((3, 2), (summary.PageCount, summary.AlarmLogs.Count));
        }

        [Fact]
        public void AnUnavailableDatabaseIsReportedAndLoadingEnds()
        {
            var ui = new DiagnosticsUi();
            var errors = new List<Exception>();
            ui.Events.GetEvent<ExceptionRaisedEvent>().Subscribe(e => errors.Add(e.Exception));
            var summary = new AlarmSummaryViewModel(new SqlService(DatabaseFixture.Unavailable()), ui.Flyouts, ui.Events);

            // Run must still return, meaning IsRefreshing turns false even though the load failed.
            new UiThread().Run(() => summary.PageSize = 2, () => !summary.IsRefreshing);

            // The failure must arrive as exactly one TransactionException on the event.
            Assert.IsType<TransactionException>(Assert.Single(errors));
        }
    }
}
