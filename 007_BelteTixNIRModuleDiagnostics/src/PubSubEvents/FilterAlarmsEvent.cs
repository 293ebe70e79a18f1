/*
 * Prism event whose payload holds two arrays of AlarmFilterModel, one for categories and one for
 * levels, set by the constructor and replaceable through the setters.
 */
using BelteTix.NIR.ModuleDiagnostics.Models;
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class FilterAlarmsEvent : PubSubEvent<FilterAlarmsArg>
    {
    }

    public class FilterAlarmsArg
    {
        public FilterAlarmsArg(AlarmFilterModel[] categories, AlarmFilterModel[] levels)
        {
            Categories = categories;
            Levels = levels;
        }

        public AlarmFilterModel[] Categories { get; set; }
        public AlarmFilterModel[] Levels { get; set; }
    }
}
