/*
 * Tests how log lines reach storage through three paths. The first is the NLog database target
 * that SqlLogHelper adds and later points at another connection. The second is the method-call
 * target that MethodCallLogHelper adds for a level and above. The third is the pair of purges in
 * SqlDatabaseHelpers that delete log and alarm rows older than a given number of days. Each test
 * tags its rows or messages with a fresh GUID marker and looks only for that marker, because the
 * database and the static sink are shared with other tests.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Logs;
using BelteTix.NIR.Database;
using NHibernate.Criterion;
using NLog;
using Npgsql;
using Xunit;

namespace BelteTix.NIR.Tests.Database
{
    [Collection(DatabaseCollection.Name)]
    public class LogTests
    {
        private readonly DatabaseFixture _db;

        public LogTests(DatabaseFixture db) => _db = db;

        /// <summary>
        /// Receives calls from the method-call target, which is given this type and method by name.
        /// Each call is recorded as "level message" in a thread-safe queue that is never cleared,
        /// so tests pick out their own entries by marker.
        /// </summary>
        public static class Sink
        {
            public static readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();

            public static void Record(string level, string message) => Calls.Enqueue(level + " " + message);
        }

        [Fact]
        public void LogLinesGoToTheLogTableOfTheCurrentConnection()
        {
            var marker = Guid.NewGuid().ToString("N");
            var log = LogManager.GetLogger("LogTests");
            // The database target is given the Npgsql connection type by its assembly-qualified
            // name.
            SqlLogHelper.DbProvider = typeof(NpgsqlConnection).AssemblyQualifiedName;
            // Points the target first at a database named nir_missing, so the Info line written
            // before the switch must not appear among the rows read below.
            SqlLogHelper.AddDbTarget(new NpgsqlConnectionStringBuilder(DatabaseFixture.ConnectionString) { Database = "nir_missing" }.ConnectionString);
            log.Info("lost " + marker);

            // After the target is switched to the fixture's database, only the two lines logged
            // from here on are expected in the Log table.
            SqlLogHelper.ChangeDbTarget(DatabaseFixture.ConnectionString);
            log.LogWarnWithClassification(LogClassification.Security, "kept " + marker);
            log.Error(new InvalidOperationException("boom"), "failed " + marker);

            using (var session = _db.SessionFactory.OpenSession())
            {
                // Rows are matched on the marker anywhere in the message and ordered by Id, so
                // they come out in the order they were logged.
                var rows = session.QueryOver<LogMsg>().WhereRestrictionOn(x => x.Message).IsLike(marker, MatchMode.Anywhere)
                    .OrderBy(x => x.Id).Asc.List();
                Assert.Equal(new[] { "kept " + marker, "failed " + marker }, rows.Select(x => x.Message));
                Assert.Equal(new[] { "WARN", "ERROR" }, rows.Select(x => x.Priority));
                // The classification given to LogWarnWithClassification lands in Category; a plain
                // Error call leaves Category as an empty string.
                Assert.Equal(new[] { "Security", "" }, rows.Select(x => x.Category));
                // The stored timestamp is local time within the last minute.
                Assert.InRange(rows[0].TimeStamp.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);

                // Reads the exception text with raw SQL on the quoted table and column names; it
                // must contain the exception's message.
                var exception = session.CreateSQLQuery("select \"Exception\" from \"Log\" where \"Id\" = :id").SetParameter("id", rows[1].Id).UniqueResult<string>();
                Assert.Contains("boom", exception);
            }
        }

        [Fact]
        public void MethodCallTargetGetsLinesFromItsLevelUp()
        {
            // Registers Sink.Record, by type and method name, for Info and above.
            MethodCallLogHelper.AddTarget(LogLevel.Info, typeof(Sink).AssemblyQualifiedName, nameof(Sink.Record));
            var marker = Guid.NewGuid().ToString("N");
            var log = LogManager.GetLogger("LogTests");
            // The Debug line is below the target's level, so only the Info line may reach the
            // sink.
            log.Debug(marker);
            log.Info(marker);

            // Other tests also write to the shared queue, so only entries ending in this marker
            // are compared.
            Assert.Equal(new[] { "Info " + marker }, Sink.Calls.Where(x => x.EndsWith(marker)));
        }

        [Fact]
        public void PurgesRemoveOnlyOlderRows()
        {
            var marker = Guid.NewGuid().ToString("N");
            using (var session = _db.SessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                // Each pair of rows falls one day either side of its cutoff: 31 and 29 days old
                // against 30 for logs, and 11 and 9 against 10 for alarms. Log times are local and
                // alarm times UTC, following each entity's field.
                session.Save(new LogMsg { TimeStamp = DateTime.Now.AddDays(-31), Message = "old " + marker });
                session.Save(new LogMsg { TimeStamp = DateTime.Now.AddDays(-29), Message = "new " + marker });
                session.Save(new AlarmEventEntity { TimestampUtc = DateTime.UtcNow.AddDays(-11), AlarmMessage = "old " + marker });
                session.Save(new AlarmEventEntity { TimestampUtc = DateTime.UtcNow.AddDays(-9), AlarmMessage = "new " + marker });
                transaction.Commit();
            }

            // Each purge gets its own day count and must delete only the older row of its pair.
            SqlDatabaseHelpers.PurgeLogRecordsOlderThan(_db.SessionFactory, 30);
            SqlDatabaseHelpers.PurgeAlarmRecordsOlderThan(_db.SessionFactory, 10);

            using (var session = _db.SessionFactory.OpenSession())
            {
                // Only the newer log row and the newer alarm row carrying this marker may remain.
                Assert.Equal(new[] { "new " + marker }, session.QueryOver<LogMsg>()
                    .WhereRestrictionOn(x => x.Message).IsLike(marker, MatchMode.Anywhere).List().Select(x => x.Message));
                Assert.Equal(new[] { "new " + marker }, session.QueryOver<AlarmEventEntity>()
                    .WhereRestrictionOn(x => x.AlarmMessage).IsLike(marker, MatchMode.Anywhere).List().Select(x => x.AlarmMessage));
            }
        }
    }
}
