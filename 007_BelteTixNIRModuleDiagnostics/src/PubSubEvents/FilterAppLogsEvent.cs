/*
 * Prism event whose payload holds two arrays of AppLogsFilterModel, one for categories and one for
 * levels, both set by the constructor and replaceable through the setters.
 */
using BelteTix.NIR.ModuleDiagnostics.Models;
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.PubSubEvents
{
    public class FilterAppLogsEvent : PubSubEvent<FilterAppLogsArg>
    {
    }

    public class FilterAppLogsArg
    {
        public FilterAppLogsArg(AppLogsFilterModel[] categories, AppLogsFilterModel[] levels)
        {
            Categories = categories;
            Levels = levels;
        }

        public AppLogsFilterModel[] Categories { get; set; }
        public AppLogsFilterModel[] Levels { get; set; }
    }
}
