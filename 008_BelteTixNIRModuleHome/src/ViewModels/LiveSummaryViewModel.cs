/*
 * Bindable view model with an empty constructor and no state or behaviour.
 */
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class LiveSummaryViewModel : BindableBase
    {
        public LiveSummaryViewModel()
        {
        }
    }
}
