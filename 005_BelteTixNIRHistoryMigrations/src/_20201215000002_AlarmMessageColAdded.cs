/*
 * Adds a nullable AlarmCategory column, ANSI text up to 255 characters, to AlarmEvents on Up and
 * drops it on Down.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
   /// <summary>
   /// This version sorts after 20201215000001, so it is applied after the AlarmLevel column is
   /// added.
   /// </summary>
   [Migration(20201215000002, "Alarm Category Column added.")]
   public class _20201215000002_AlarmMessageColAdded : Migration
   {
       private static readonly Logger Log = LogManager.GetCurrentClassLogger();

       private const string AlarmTblName = "AlarmEvents";
       private const string AlarmCatColName = "AlarmCategory";
       
       public override void Up()
       {
           Log.Debug("Create alarm category column.");
           Alter.Table(AlarmTblName).AddColumn(AlarmCatColName).AsAnsiString(255).Nullable();
       }

       public override void Down()
       {
           Log.Debug("Remove alarm category column.");
           // Any stored categories are lost.
           Delete.Column(AlarmCatColName).FromTable(AlarmTblName);
       }
   }
}
