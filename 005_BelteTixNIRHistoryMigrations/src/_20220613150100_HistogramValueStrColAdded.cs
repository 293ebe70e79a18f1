/*
 * Adds a nullable HistogramValueStr column of up to 8000 non-Unicode characters to RunData on
 * upgrade, and drops it with its data on rollback.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    /// <summary>
    /// This version number is higher than the HistogramBins null migration's, so FluentMigrator
    /// applies it after that one.
    /// </summary>
    [Migration(20220613150100, "HistogramValueStr Column Added.")]
    public class _20220613150100_HistogramValueStrColAdded : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string TblName = "RunData";
        private const string ColName = "HistogramValueStr";

        public override void Up()
        {
            // CREATE Column.
            Log.Debug("HistogramValueStr Column Added.");
            Alter.Table(TblName).AddColumn(ColName).AsAnsiString(8000).Nullable();
        }

        public override void Down()
        {
            // rollback code
            Log.Debug("HistogramValueStr Column Removed.");
            Delete.Column(ColName).FromTable(TblName);
        }
    }
}
