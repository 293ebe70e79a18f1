/*
 * Fluent NHibernate mapping of ControllerBackupLog to the Backups table, keyed on Id. Each other
 * property maps to a column with the same name.
 */
using BelteTix.NIR.Core.Entities;
using FluentNHibernate.Mapping;

namespace BelteTix.NIR.Core.Mappings
{
    public class ControllerBackupLogMap : ClassMap<ControllerBackupLog>
    {
        public ControllerBackupLogMap()
        {
            Table("Backups");

            Id(x => x.Id);

            Map(x => x.TimestampUtc);
            Map(x => x.Username);
            Map(x => x.Description);
            Map(x => x.ComputerName);
            Map(x => x.AppVersion);
            Map(x => x.ControllerVersion);
            Map(x => x.GeneralSettings);
            Map(x => x.ProductSettings);
        }
    }
}
