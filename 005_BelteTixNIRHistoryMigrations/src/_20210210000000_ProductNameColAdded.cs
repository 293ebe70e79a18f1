/*
 * Adds a nullable ProductName text column to the RunData table on upgrade and drops it on
 * rollback, logging each step at debug level.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
    [Migration(20210210000000, "Product Name Column added.")]
    public class _20210210000000_ProductNameColAdded : Migration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string TblName = "RunData";
        private const string ColName = "ProductName";

        public override void Up()
        {
            // CREATE Column.
            Log.Debug("Create Product Name column.");
            // Nullable, so rows already in RunData get null and need no default value; values hold
            // at most 255 non-Unicode characters.
            Alter.Table(TblName).AddColumn(ColName).AsAnsiString(255).Nullable();
        }

        public override void Down()
        {
            // rollback code
            Log.Debug("Remove Product Name column.");
            Delete.Column(ColName).FromTable(TblName);
        }
    }
}
