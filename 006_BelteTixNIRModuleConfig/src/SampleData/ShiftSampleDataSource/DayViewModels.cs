/*
 * Observable collection of DayViewModelsItem that raises change notifications as items are added
 * or removed.
 */
using System.Collections.ObjectModel;

namespace BelteTix.NIR.ModuleConfig.SampleData.ShiftSampleDataSource
{
    public class DayViewModels : ObservableCollection<DayViewModelsItem>
    {
    }
}
