/*
 * Checks that HasMigrationsToApply reports an unreachable database as HistoryMigrationException,
 * using port 1 and a one-second connect timeout so the failure comes quickly.
 */
using BelteTix.NIR.History.Migrations;
using Xunit;

namespace BelteTix.NIR.Tests.Migrations
{
    public class HistoryMigratorTests
    {
        [Fact]
        public void UnreachableDatabaseGivesHistoryMigrationException()
        {
            Assert.Throws<HistoryMigrationException>(() =>
                HistoryMigrator.HasMigrationsToApply("Server=127.0.0.1,1;Database=none;Connect Timeout=1"));
        }
    }
}
