/*
 * Creates the AlarmEvents table, one row per alarm record. Device id, UTC timestamp and active
 * flag are required; the alarm text and tag value may be null. Up skips an existing table and Down
 * drops it.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    [Migration(20200519000001, "Alarm Event table added.")]
    public class _20200519000001_AlarmEventTblAdded : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string AlarmTblName = "AlarmEvents";

        public override void Up()
        {
            if (Schema.Table(AlarmTblName).Exists())
            {
                // No-op.
                return;
            }

            Log.Debug("Create initial alarm event table.");
            // AlarmCategory is created here at 255 characters. The later migration 20201215000000
            // widens it to 1000 and renames it AlarmMessage, and its Up needs this column to
            // exist.
            Create.Table(AlarmTblName)
                .WithColumn("Id").AsInt64().PrimaryKey().Identity()
                .WithColumn("DeviceId").AsInt32()                   // The device id
                .WithColumn("TimestampUtc").AsDateTime()            // The timestamp for record.
                .WithColumn("AlarmCategory").AsAnsiString(255).Nullable()   // The alarm code or message
                .WithColumn("Value").AsDouble().Nullable()          // The tag value.
                .WithColumn("IsActive").AsBoolean();                // True if active
        }

        public override void Down()
        {
            Log.Debug("Remove alarm event table.");
            Delete.Table(AlarmTblName);
        }

    }
}
