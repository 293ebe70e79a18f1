using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    [Migration(20201215000000, "AlarmCategory Column renamed to AlarmMessage.")]
    public class _20201215000000_AlarmCategoryColRenamed : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string AlarmTblName = "AlarmEvents";
        private const string AlarmCatColName = "AlarmCategory";
        private const string AlarmMsgColName = "AlarmMessage";

        /// <summary>
        /// Unlike the other migrations, this has no existence check, so Up fails if AlarmCategory
        /// is absent. The column renamed is the one the alarm event table migration creates;
        /// migration 20201215000002 adds a new AlarmCategory column after this rename.
        /// </summary>
        public override void Up()
        {
            Log.Debug("Rename alarm category column to alarm message.");
            // The column is widened while it still has its old name, so the rename must come
            // after.
            Alter.Column(AlarmCatColName).OnTable(AlarmTblName).AsAnsiString(1000).Nullable();
            Rename.Column(AlarmCatColName).OnTable(AlarmTblName).To(AlarmMsgColName);
        }

        /// <summary>
        /// Steps run in reverse of Up. Shrinking back to 255 fails while any stored message is
        /// longer than 255 characters.
        /// </summary>
        public override void Down()
        {
            Log.Debug("Rename alarm message column to alarm category.");
            Rename.Column(AlarmMsgColName).OnTable(AlarmTblName).To(AlarmCatColName);
            Alter.Column(AlarmCatColName).OnTable(AlarmTblName).AsAnsiString(255).Nullable();
        }
    }
}
