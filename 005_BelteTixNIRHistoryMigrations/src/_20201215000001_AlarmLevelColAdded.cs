/*
 * Adds a nullable ANSI string AlarmLevel column to the AlarmEvents table on Up and drops it on
 * Down.
 */
using FluentMigrator;
using NLog;

namespace BelteTix.NIR.History.Migrations
{
   [Migration(20201215000001, "Alarm Level Column added.")]
   public class _20201215000001_AlarmLevelColAdded : Migration
   {
       private static readonly Logger Log = LogManager.GetCurrentClassLogger();

       private const string AlarmTblName = "AlarmEvents";
       private const string AlarmLevelColName = "AlarmLevel";

       public override void Up()
       {
           Log.Debug("Create alarm level column.");
           // Nullable so existing rows need no value; no length is given, so the provider default
           // size applies.
           Alter.Table(AlarmTblName).AddColumn(AlarmLevelColName).AsAnsiString().Nullable();
       }

       public override void Down()
       {
           Log.Debug("Remove alarm level column.");
           // Any stored alarm levels are lost.
           Delete.Column(AlarmLevelColName).FromTable(AlarmTblName);
       }
   }
}
