/*
 * Lets the HistogramBins column of RunData accept nulls on upgrade and restores the not-null rule
 * on rollback, keeping its type the same.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    [Migration(20220613150000, "Allow nulls for HistogramBins Column.")]
    public class _20220613150000_HistogramBinsColAllowNull : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string TblName = "RunData";
        private const string ColName = "HistogramBins";

        public override void Up()
        {
            Log.Debug("Allow nulls for HistogramBins Column.");
            // AlterColumn restates the whole column definition, so the 8000-character non-Unicode
            // type is repeated to leave it unchanged.
            Alter.Table(TblName).AlterColumn(ColName).AsAnsiString(8000).Nullable();
        }

        public override void Down()
        {
            // rollback code
            Log.Debug("Remove nulls for HistogramBins Column.");
            // Rollback needs every row to hold a value here; any null HistogramBins left in
            // RunData makes the database reject this change.
            Alter.Table(TblName).AlterColumn(ColName).AsAnsiString(8000).NotNullable();
        }
    }
}
