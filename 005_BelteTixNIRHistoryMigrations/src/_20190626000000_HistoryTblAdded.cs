using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    /// <summary>
    /// The runner applies migrations in ascending order of this number and rolls back in descending
    /// order. Later migrations need larger numbers, and RollbackToVersion takes these values.
    /// </summary>
    [Migration(20190626000000, "History table added.")]
    public class _20190626000000_HistoryTblAdded : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private const string TableName = "RunData";

        public override void Up()
        {
            // A RunData table that already exists is adopted as is. Its columns are not checked,
            // and the version is still recorded as applied.
            if (Schema.Table(TableName).Exists())
            {
                // No-op.
                return;
            }

            Log.Debug("Create initial {0} table.", TableName);
            // Columns without Nullable() are NOT NULL, so every insert must supply all of them.
            // 8000 is the largest fixed varchar length on SQL Server, so longer HistogramBins JSON
            // is rejected.
            Create.Table(TableName)
                .WithColumn("Id").AsInt64().PrimaryKey().Identity()          // Run id
                .WithColumn("SequenceId").AsInt64()                          // Sequential run number.
                .WithColumn("ControllerName").AsAnsiString(50)              // Name of compressor controller.
                 .WithColumn("DateStart").AsDateTime2()                      // Inclusive UTC date/time of run start.
                .WithColumn("DateEnd").AsDateTime2()                         // Exclusive UTC date/time of run end.
                .WithColumn("HighHighSp").AsDouble()                         // HH setpoint.
                .WithColumn("HighSp").AsDouble()                             // HI setpoint.
                .WithColumn("LowSp").AsDouble()                              // LO setpoint.
                .WithColumn("LowLowSp").AsDouble()                           // LL setpoint.
                .WithColumn("LopLowSp").AsDouble()                           // LOP low limit setpoint.
                .WithColumn("LopHighSp").AsDouble()                          // LOP high limit setpoint.
                .WithColumn("HighHighCount").AsDouble()                      // # of seconds in HH state.
                .WithColumn("HighCount").AsDouble()                          // # of seconds in HI state.
                .WithColumn("LowCount").AsDouble()                           // # of seconds in LO state.
                .WithColumn("LowLowCount").AsDouble()                        // # of seconds in LL state.
                .WithColumn("LopCount").AsDouble()                           // # of seconds in LOP state.
                .WithColumn("HistogramMin").AsDouble()                       // The min inclusive edge of the histogram for online plotting.
                .WithColumn("HistogramMax").AsDouble()                       // The max inclusive edge of the histogram for online plotting.
                .WithColumn("HistogramDeltaTime").AsDouble()                 // The time delta of each histogram bin.
                .WithColumn("HistogramBins").AsAnsiString(8000)              // A JSON array representing the data in the bins.
                .WithColumn("UnitOfMeasure").AsAnsiString(50)                // Unit of measure.
                .WithColumn("Note1").AsAnsiString(50)                        // Note 1.
                .WithColumn("Note2").AsAnsiString(50)                        // Note 2.
                .WithColumn("Optional1Label").AsAnsiString(50)               // Optional 1 label.
                .WithColumn("Optional2Label").AsAnsiString(50)               // Optional 2 label.
                .WithColumn("Optional3Label").AsAnsiString(50);              // Optional 3 label.
        }

        /// <summary>
        /// This drops RunData and all its rows, even when Up skipped creating it because the table
        /// already existed.
        /// </summary>
        public override void Down()
        {
            Log.Debug("Remove {0} table.", TableName);
            Delete.Table(TableName);
        }
    }
}
