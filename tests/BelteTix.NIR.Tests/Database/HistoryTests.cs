using System;
using System.Linq;
using System.Xml;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Sql;
using Xunit;

namespace BelteTix.NIR.Tests.Database
{
    [Collection(DatabaseCollection.Name)]
    public class HistoryTests
    {
        private readonly DatabaseFixture _db;

        public HistoryTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void MigrationsGoUpFromNothingAndDownAgain()
        {
            var tables = new[] { "AlarmEvents", "Backups", "Log", "RunData" };
            DatabaseFixture.Empty();
            DatabaseFixture.Migrate(r => r.MigrateUp());
            Assert.Equal(tables, Tables());

            DatabaseFixture.Migrate(r => r.RollbackToVersion(0));
            Assert.Empty(Tables());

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
            service.SaveToDb(Run("other" + prefix, new HistogramEntity(new[] { 1 })));

            service.FieldName = nameof(RunData.ControllerName);
            service.Filter = prefix + "A";
            service.IsAscending = false;
            var first = service.ReadRunRecords(1, 1).Single();
            var second = service.ReadRunRecords(2, 1).Single();

            Assert.Equal(prefix + "A2", first.ControllerName);
            Assert.Equal(new[] { 0.5, 1.5 }, first.Histogram.ValueData);
            Assert.Null(first.Histogram.BinData);
            Assert.Equal(prefix + "A1", second.ControllerName);
            Assert.Equal(new[] { 1, 2, 3 }, second.Histogram.BinData);
            Assert.Equal(0.02, second.Histogram.BinWidth, 6);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), second.DateStart);
        }

        [Fact]
        public void PageCountRoundsUpAndIsOneWhenNothingMatches()
        {
            var prefix = Guid.NewGuid().ToString("N").Substring(0, 8);
            var service = new SqlService(_db.SessionFactory) { FieldName = nameof(RunData.ControllerName), Filter = prefix };
            for (var i = 0; i < 3; i++)
                service.SaveToDb(Run(prefix + i, new HistogramEntity(new[] { i })));

            Assert.Equal(2, service.GetPageCount(2));
            Assert.Equal(1, service.GetPageCount(3));
            service.Filter = prefix + "none";
            Assert.Equal(1, service.GetPageCount(2));
        }

        [Fact]
        public void AlarmEventsAndBackupsAreSavedAndRead()
        {
            var general = new XmlDocument();
            general.LoadXml("<Settings><Product Index=\"1\" /></Settings>");
            var backup = new ControllerBackupLog { TimestampUtc = DateTime.UtcNow, ControllerVersion = "1.49", GeneralSettings = general, Description = "before update" };
            var critical = new AlarmEventEntity { DeviceId = 3, AlarmCategory = AlarmCategory.Lamp, AlarmLevel = AlarmLevel.Critical, IsActive = true, TimestampUtc = DateTime.UtcNow, Value = 2.5 };
            var warning = new AlarmEventEntity { DeviceId = 3, AlarmCategory = AlarmCategory.Motor, AlarmLevel = AlarmLevel.Warning, AlarmMessage = "Motor slow", TimestampUtc = DateTime.UtcNow };
            using (var session = _db.SessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                session.Save(backup);
                session.Save(critical);
                session.Save(warning);
                transaction.Commit();
            }

            using (var session = _db.SessionFactory.OpenSession())
            {
                var read = session.QueryOver<ControllerBackupLog>().List().Single(x => x.Id == backup.Id);
                Assert.Equal("1.49", read.ControllerVersion);
                Assert.Equal(general.OuterXml, read.GeneralSettings.OuterXml);
                Assert.Null(read.ProductSettings);

                // The filter of the alarm view: enum values, stored as their names.
                var alarms = session.QueryOver<AlarmEventEntity>()
                    .WhereRestrictionOn(x => x.AlarmLevel).IsIn(new object[] { AlarmLevel.Critical })
                    .WhereRestrictionOn(x => x.AlarmCategory).IsIn(new object[] { AlarmCategory.Lamp, AlarmCategory.Motor })
                    .List();
                var alarm = alarms.Single(x => x.Id == critical.Id);
                Assert.DoesNotContain(alarms, x => x.Id == warning.Id);
                Assert.Null(alarm.AlarmMessage);
                Assert.Equal(2.5, alarm.Value);
                Assert.True(alarm.IsActive);
            }
        }

        private string[] Tables()
        {
            using (var session = _db.SessionFactory.OpenSession())
            {
                return session.CreateSQLQuery("select table_name from information_schema.tables where table_schema = 'public' and table_name <> 'VersionInfo' order by 1")
                    .List<string>().ToArray();
            }
        }

        private static RunData Run(string controllerName, HistogramEntity histogram) => new RunData
        {
            ControllerName = controllerName, ProductName = "Oats", DateStart = new DateTime(2024, 5, 6, 7, 8, 9), DateEnd = new DateTime(2024, 5, 6, 8, 8, 9),
            HighHighSp = 4, HighSp = 3, LowSp = 2, LowLowSp = 1, LopHighSp = 5, LopLowSp = 0, HighHighCount = 0, HighCount = 1, LowCount = 2, LowLowCount = 0, LopCount = 0,
            HistogramDeltaTime = 1, Histogram = histogram, UnitOfMeasure = "%", Note1 = "", Note2 = "", Optional1Label = "", Optional2Label = "", Optional3Label = ""
        };
    }
}
