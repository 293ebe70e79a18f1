/*
 * Maps LogMsg to the Log table, with TimeStamp stored in column Timestamp and Priority in
 * LogLevel. All four non-key columns are nullable.
 */
using BelteTix.NIR.Core.Logs;
using FluentNHibernate.Mapping;

namespace BelteTix.NIR.Core.Mappings
{
    public sealed class LogMsgMap : ClassMap<LogMsg>
    {
        public LogMsgMap()
        {
            Table("Log");

            Id(x => x.Id);
            Map(x => x.TimeStamp).Column("Timestamp").Nullable();
            Map(x => x.Priority).Column("LogLevel").Nullable();
            Map(x => x.Message).Nullable();
            Map(x => x.Category).Nullable();
        }
    }
}
