/*
 * Creates the Backups table, where each row records who made a backup, when, on which computer and
 * with which app and controller versions, plus general and product settings stored as XML; every
 * column except Id is nullable. Up leaves an existing table untouched and Down drops it.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    /// <summary>
    /// The runner applies versions in ascending order, so this runs after the history table
    /// migration and just before the log table migration, 20200421000001.
    /// </summary>
    [Migration(20200421000000, "Backup table added.")]
    public class _20200421000000_BackupTblAdded : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string BackupsTblName = "Backups";

        public override void Up()
        {
            if (Schema.Table(BackupsTblName).Exists())
            {
                // No-op.
                return;
            }

            Log.Debug("Create initial Backups table.");
            Create.Table(BackupsTblName)
                .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                .WithColumn("Username").AsString().Nullable()
                .WithColumn("Description").AsString().Nullable()
                .WithColumn("TimestampUtc").AsDateTime().Nullable()
                .WithColumn("AppVersion").AsString().Nullable()
                .WithColumn("ControllerVersion").AsDouble().Nullable()
                .WithColumn("ComputerName").AsString().Nullable()
                .WithColumn("GeneralSettings").AsXml().Nullable()
                .WithColumn("ProductSettings").AsXml().Nullable();
        }

        public override void Down()
        {
            Log.Debug("Remove Backups table.");
            Delete.Table(BackupsTblName);
        }
    }
}
