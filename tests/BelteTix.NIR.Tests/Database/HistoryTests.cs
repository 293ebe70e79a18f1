/*
 * Exercises the run-history database through the shared xUnit fixture. One test checks that the
 * migrations build exactly the four application tables from an empty schema, remove them all on
 * rollback to version 0, and build them again. Two tests save RunData rows through SqlService and
 * read them back using its filter, sort direction, paging and page count. Each data test puts a
 * fresh eight-character GUID fragment in its controller names, so rows left by other tests in the
 * shared database never match its filter.
 */
using System;
using System.Linq;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Sql;
using Xunit;

namespace BelteTix.NIR.Tests.Database
{
    /// <summary>
    /// Shares the DatabaseFixture with the other classes in this collection, so xUnit runs them one
    /// after another against the same database rather than in parallel.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class HistoryTests
    {
        private readonly DatabaseFixture _db;

        public HistoryTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void MigrationsGoUpFromNothingAndDownAgain()
        {
            // Expected names are in the order Tables() returns them: sorted by name, with
            // VersionInfo left out.
            var tables = new[] { "AlarmEvents", "Backups", "Log", "RunData" };
            DatabaseFixture.Empty();
            DatabaseFixture.Migrate(r => r.MigrateUp());
            Assert.Equal(tables, Tables());

            // After rolling back to version 0, no table may remain in the public schema other than
            // VersionInfo, which Tables() ignores.
            DatabaseFixture.Migrate(r => r.RollbackToVersion(0));
            Assert.Empty(Tables());

            // Migrating up a second time checks that the rollback left a schema the migrations can
            // build again.
            DatabaseFixture.Migrate(r => r.MigrateUp());
            Assert.Equal(tables, Tables());
        }

        [Fact]
        public void SavedRunsAreFoundByFilterSortAndPage()
        {
            var prefix = Guid.NewGuid().ToString("N").Substring(0, 8);
            var service = new SqlService(_db.SessionFactory);
            service.SaveToDb(Run(prefix + "A1", new HistogramEntity(new[] { 1, 2, 3 }) { Floor = 2, Ceiling = 4 }));
            service.SaveToDb(Run(prefix + "A2", new HistogramEntity(new[] { 0.5, 1.5 }) { Floor = 0, Ceiling = 2 }));
            // This name contains the prefix but not prefix + "A", so the filter set below must
            // leave it out.
            service.SaveToDb(Run("other" + prefix, new HistogramEntity(new[] { 1 })));

            // Filters on controller name and sorts descending, so of the two matching runs A2
            // comes before A1.
            service.FieldName = nameof(RunData.ControllerName);
            service.Filter = prefix + "A";
            service.IsAscending = false;
            // With one record a page, pages 1 and 2 each hold one of the two matches, in
            // descending name order.
            var first = service.ReadRunRecords(1, 1).Single();
            var second = service.ReadRunRecords(2, 1).Single();

            Assert.Equal(prefix + "A2", first.ControllerName);
            // A histogram built from doubles comes back with ValueData filled and BinData null.
            Assert.Equal(new[] { 0.5, 1.5 }, first.Histogram.ValueData);
            Assert.Null(first.Histogram.BinData);
            Assert.Equal(prefix + "A1", second.ControllerName);
            // A histogram built from ints comes back as BinData, and its BinWidth is compared with
            // 0.02 to six decimal places.
            Assert.Equal(new[] { 1, 2, 3 }, second.Histogram.BinData);
            Assert.Equal(0.02, second.Histogram.BinWidth, 6);
            // The start time set in Run() comes back unchanged after the round trip.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), second.DateStart);
        }

        [Fact]
        public void PageCountRoundsUpAndIsOneWhenNothingMatches()
        {
            var prefix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The filter is the prefix alone, so all three runs saved below match it.
            var service = new SqlService(_db.SessionFactory) { FieldName = nameof(RunData.ControllerName), Filter = prefix };
            for (var i = 0; i < 3; i++)
                service.SaveToDb(Run(prefix + i, new HistogramEntity(new[] { i })));

            // Three matches at two a page round up to two pages; at three a page they fill exactly
            // one page.
            Assert.Equal(2, service.GetPageCount(2));
            Assert.Equal(1, service.GetPageCount(3));
            service.Filter = prefix + "none";
            // A filter that matches nothing still reports one page, not zero.
            Assert.Equal(1, service.GetPageCount(2));
        }

        /// <summary>
        /// Lists the public-schema table names in name order, skipping VersionInfo, in a session of
        /// its own that is closed before the method returns.
        /// </summary>
        private string[] Tables()
        {
            using (var session = _db.SessionFactory.OpenSession())
            {
                return session.CreateSQLQuery("select table_name from information_schema.tables where table_schema = 'public' and table_name <> 'VersionInfo' order by 1")
                    .List<string>().ToArray();
            }
        }

        /// <summary>
        /// Builds a complete RunData in which only the controller name and the histogram vary
        /// between calls; every other field is fixed.
        /// </summary>
        private static RunData Run(string controllerName, HistogramEntity histogram) => new RunData
        {
            ControllerName = controllerName, ProductName = "Oats", DateStart = new DateTime(2024, 5, 6, 7, 8, 9), DateEnd = new DateTime(2024, 5, 6, 8, 8, 9),
            HighHighSp = 4, HighSp = 3, LowSp = 2, LowLowSp = 1, LopHighSp = 5, LopLowSp = 0, HighHighCount = 0, HighCount = 1, LowCount = 2, LowLowCount = 0, LopCount = 0,
            HistogramDeltaTime = 1, Histogram = histogram, UnitOfMeasure = "%", Note1 = "", Note2 = "", Optional1Label = "", Optional2Label = "", Optional3Label = ""
        };
    }
}
