using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.Localization;
using MvvmValidation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ProductCalibrationViewModel : ValidatableViewModelBase
    {
        public ObservableCollection<CalibrationEntryModel> CalibrationEntries { get; set; } = new ObservableCollection<CalibrationEntryModel>();

        private ProductData _currentProduct;
        private string _unitOfMeasure;
        private FilterNames _filterSelected;

        public ProductCalibrationViewModel()
        {
            ConfigureValidationRules();
        }

        public ProductData CurrentProduct
        {
            get => _currentProduct;
            set
            {
                SetProperty(ref _currentProduct, value);
                Refresh();
            }
        }

        /// <summary>
        /// Fills the table from CurrentProduct; with no product the table is left empty.
        /// </summary>
        public void Refresh()
        {
            CalibrationEntries.Clear();
            if (CurrentProduct == null) return;
            FillCalibrationEntries();
            FilterSelected = (FilterNames)CurrentProduct.CalFilter;
        }

        // do not refactor to BiDi as I want the change to cascade through code to cause spc converter to update, which won't happen if value didn't change
        public string UnitOfMeasure
        {
            get => _unitOfMeasure;
            set => SetProperty(ref _unitOfMeasure, value, () => Validator.Validate("UnitOfMeasure"));
        }

        // I did bidi model here so that when setting to rabbit will also set in the current product
        public FilterNames FilterSelected
        {
            get => _filterSelected;
            set => SetProperty(ref _filterSelected, value, () => CurrentProduct.CalFilter = (byte)_filterSelected);
        }

        #region Private Methods

        /// <summary>
        /// The table always has ten rows. Rows whose raw value is nonzero come first in their
        /// original order, and all-zero rows follow.
        /// </summary>
        private void FillCalibrationEntries()
        {
            CalibrationEntries.Clear();
            List<CalibrationEntryModel> entries = new List<CalibrationEntryModel>(10);
            for (int i = 0; i < 10; i++)
            {
                entries.Add(new CalibrationEntryModel(CurrentProduct, i));
            }
            CalibrationEntryModel[] nonZeroData =
                entries.Where(x => x.RawValue != 0).ToArray();
            CalibrationEntryModel[] zeroData =
                entries.Except(nonZeroData).ToArray();
            CalibrationEntries.AddRange(nonZeroData);
            CalibrationEntries.AddRange(zeroData);
            RaisePropertyChanged(nameof(CalibrationEntries));
        }

        private void ConfigureValidationRules()
        {
            // A null unit gives a null comparison, which is false, so a null unit fails this rule
            // as well as one over 20 characters.
            Validator.AddRule("UnitOfMeasure", () => RuleResult.Assert(UnitOfMeasure?.Length <= 20, Messages.StrGreaterThan20Char));
        }

        #endregion Private Methods
    }
}
