/*
 * Creates the Log table with an identity key and nullable timestamp, level, message, category,
 * logger, call-site and exception columns. Most text columns hold up to 255 ANSI characters;
 * call-site and exception hold up to 8000. Up skips an existing table.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    [Migration(20200421000001, "Log table added.")]
    public class _20200421000001_LogTblAdded : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string LogTblName = "Log";

        public override void Up()
        {
            if (Schema.Table(LogTblName).Exists())
            {
                // No-op.
                return;
            }

            Log.Debug("Create initial Log table.");
            Create.Table(LogTblName)
                .WithColumn("Id").AsInt64().PrimaryKey().Identity()
                .WithColumn("Timestamp").AsDateTime().Nullable()
                .WithColumn("Loglevel").AsAnsiString(255).Nullable()
                .WithColumn("Message").AsAnsiString(255).Nullable()
                .WithColumn("Category").AsAnsiString(255).Nullable()
                .WithColumn("Logger").AsAnsiString(255).Nullable()
                .WithColumn("Callsite").AsAnsiString(8000).Nullable()
                .WithColumn("Exception").AsAnsiString(8000).Nullable();
        }

        /// <summary>
        /// Down drops Log without an existence check, so rolling back past 20200421000001 discards
        /// all stored log rows.
        /// </summary>
        public override void Down()
        {
            Log.Debug("Remove Log table.");
            Delete.Table(LogTblName);
        }
    }
}
