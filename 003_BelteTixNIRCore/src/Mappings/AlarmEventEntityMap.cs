/*
 * Fluent NHibernate mapping of AlarmEventEntity to the AlarmEvents table, keyed on Id.
 * AlarmCategory and AlarmLevel are stored through GenericEnumMapper custom types.
 */
using BelteTix.NIR.Core.Entities;
using FluentNHibernate.Mapping;

namespace BelteTix.NIR.Core.Mappings
{
    public sealed class AlarmEventEntityMap : ClassMap<AlarmEventEntity>
    {
        public AlarmEventEntityMap()
        {
            Table("AlarmEvents");

            Id(x => x.Id);
            Map(x => x.DeviceId);
            
            Map(x => x.AlarmCategory).CustomType<GenericEnumMapper<AlarmCategory>>();

            Map(x => x.AlarmMessage);

            Map(x => x.AlarmLevel).CustomType<GenericEnumMapper<AlarmLevel>>();
            Map(x => x.IsActive);
            Map(x => x.TimestampUtc);
            Map(x => x.Value);
        }
    }
}
