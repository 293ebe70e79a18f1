using Prism.Mvvm;

namespace BelteTix.NIR.ModuleDiagnostics.Models
{
    /// <summary>
    /// One alarm level or category name in the alarm filter, ticked or not.
    /// </summary>
    public class AlarmFilterModel : BindableBase
    {
        private string _categoryName;
        private bool _isSelected;

        public string CategoryName
        {
            get => _categoryName;
            set => SetProperty(ref _categoryName, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
