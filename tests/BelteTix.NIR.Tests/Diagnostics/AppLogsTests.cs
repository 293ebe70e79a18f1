/*
 * Drives the application-log view model against the shared test database. Five log rows, using the
 * level names the database target writes, are paged two at a time. The enabled state of the
 * MoveNext command is tracked through its change notifications, and the filter flyout selects rows
 * by level and category. A second test checks that an unreachable database is reported once on the
 * event aggregator and that loading still ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteTix.NIR.Core.Logs;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.ModuleDiagnostics.ViewModels;
using BelteTix.NIR.Tests.Database;
using NHibernate;
using NLog;
using Xunit;

namespace BelteTix.NIR.Tests.Diagnostics
{
    [Collection(DatabaseCollection.Name)]
    public class AppLogsTests
    {
        private readonly DatabaseFixture _db;

        public AppLogsTests(DatabaseFixture db)
        {
            _db = db;
            // A log target that another test added would write this view's own log lines into
            // the table it reads.
            LogManager.Configuration = null;
        }

        [Fact]
        public void LogsArePagedAndFilteredByTheLevelNamesTheTargetWrites()
        {
            using (var session = _db.SessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                // The Log table is emptied first, so the five rows below are all the view model
                // finds.
                session.Delete("from LogMsg");
                // Levels are the upper-case names the target writes; the last row has an empty
                // category.
                foreach (var (level, category) in new[] { ("INFO", "Network"), ("WARN", "Firmware"), ("ERROR", "Firmware"), ("FATAL", "Application"), ("ERROR", "") })
                    session.Save(new LogMsg { Priority = level, Category = category, Message = $"{level} {category}", TimeStamp = DateTime.Now });
                transaction.Commit();
            }
            var ui = new DiagnosticsUi();
            ui.RegisterForNavigation<AppLogsFilterViewModel>("AppLogsFilter");
            var thread = new UiThread();
            // Built on the UI thread, as the App builds it, so the paging commands notify there at once.
            AppLogsViewModel logs = null;
            // Because the condition is already true, Run returns after the first 300 ms wait that
            // brings no posted work.
            thread.Run(() => logs = new AppLogsViewModel(new SqlService(_db.SessionFactory), ui.Flyouts, ui.Events), () => true);
            var nextEnabled = new List<bool>();
            // Records the enabled state of MoveNext at each change notification, for the check
            // made after paging.
            logs.MoveNextCmd.CanExecuteChanged += (sender, args) => nextEnabled.Add(logs.MoveNextCmd.CanExecute());

            // Five rows at two a page give page 1 of 3 with two rows.
            thread.Run(() => logs.PageSize = 2, () => !logs.IsRefreshing);
            Assert.Equal((1, 3, 2), (logs.PageIndex, logs.PageCount, logs.AppLogs.Count));
            thread.Run(logs.MoveNextCmd.Execute, () => !logs.IsRefreshing);
            // Two moves reach page 3, which holds the fifth row alone.
            thread.Run(logs.MoveNextCmd.Execute, () => !logs.IsRefreshing);
            Assert.Equal((3, 1), (logs.PageIndex, logs.AppLogs.Count));
            // The paging buttons are re-checked once the page has changed.
            Assert.Equal(new[] { true, false }, nextEnabled.Skip(nextEnabled.Count - 2));

            logs.SearchCmd.Execute();
            var filter = ui.OpenFlyout<AppLogsFilterViewModel>();
            Assert.Equal(("Filter Logs", true), (filter.Header, filter.IsOpen));
            // The level choices are NLog's levels in NLog's order, upper-cased to match the stored
            // priorities.
            Assert.Equal(LogLevel.AllLoggingLevels.Select(x => x.Name.ToUpperInvariant()), filter.Levels.Select(x => x.CategoryName));
            // WARN and ERROR ticked together with Firmware keep only the two Firmware rows; ERROR
            // with an empty category, INFO Network and FATAL Application all drop out.
            foreach (var level in filter.Levels.Where(x => x.CategoryName == "WARN" || x.CategoryName == "ERROR"))
                level.IsSelected = true;
            filter.Categories.Single(x => x.CategoryName == "Firmware").IsSelected = true;
            thread.Run(filter.FilterCmd.Execute, () => !logs.IsRefreshing);
            // Messages are sorted before comparing, so the view model's row order is not part of
            // the test.
            Assert.Equal(new[] { "ERROR Firmware", "WARN Firmware" }, logs.AppLogs.Select(x => x.Message).OrderBy(x => x));
            Assert.Equal((1, 1), (logs.PageIndex, logs.PageCount));
        }

        [Fact]
        public void AnUnavailableDatabaseIsReportedAndLoadingEnds()
        {
            var ui = new DiagnosticsUi();
            var errors = new List<Exception>();
            ui.Events.GetEvent<ExceptionRaisedEvent>().Subscribe(e => errors.Add(e.Exception));
            var logs = new AppLogsViewModel(new SqlService(DatabaseFixture.Unavailable()), ui.Flyouts, ui.Events);

            // Run must return once IsRefreshing is false, even though the load failed.
            new UiThread().Run(() => logs.PageSize = 2, () => !logs.IsRefreshing);

            // The failure must arrive as exactly one TransactionException on the event.
            Assert.IsType<TransactionException>(Assert.Single(errors));
        }
    }
}
