/*
 * Holds the product chosen for editing, feeds its data to a calibration sub-view-model and writes
 * changes back through the controller. Setting CurrentModel enables the view and sets
 * CurrentProduct, which passes the product on to ProductCalibrationViewModel. AreTheSame compares
 * the edited data with the controller's original copy at the same Index. WriteControllerData
 * unwraps any binding proxy, sorts the calibration table, saves, marks the model saved, raises
 * ProductSaved and refreshes bindings on the UI thread; any failure is logged and published as
 * ExceptionRaisedEvent.
 */
using System;
using System.Windows;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.Models;
using MahApps.Metro.Controls.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using NLog;
using KellermanSoftware.CompareNetObjects;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Proxy;
using BelteTix.NIR.Core.PubSubEvents;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ProductDetailViewModel : ConfigControllerViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ConfigRabbitController _rabbitController;

        private ProductModel _currentModel;
        private ProductData _currentProduct;
        private bool _isEnabled;

        public ProductDetailViewModel(IEventAggregator eventAggregator, ConfigRabbitController rabbitController, IDialogCoordinator dialogCoordinator)
            : base(dialogCoordinator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));

            ProductCalibrationViewModel = new ProductCalibrationViewModel();
        }

        public ProductCalibrationViewModel ProductCalibrationViewModel { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public ProductData CurrentProduct
        {
            get => _currentProduct;
            // The callback runs only when SetProperty sees a new value, so the calibration view
            // model always tracks the same product as this one.
            set => SetProperty(ref _currentProduct, value, () => { ProductCalibrationViewModel.CurrentProduct = value; }, nameof(CurrentProduct));
        }

        public ProductModel CurrentModel
        {
            get => _currentModel;
            set
            {
                SetProperty(ref _currentModel, value);
                // IsEnabled must be set before CurrentProduct because the next line reads it; a
                // null model disables the view and clears the product.
                IsEnabled = value != null;
                CurrentProduct = IsEnabled ? _currentModel.ProductData : null;
            }
        }

        public event EventHandler<ProductModel> ProductSaved;

        /// <summary>
        /// Values are not changed here; raising change notifications again makes bindings re-read
        /// them, e.g. after a save or a paste changed the underlying data.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(CurrentProduct));
            RaisePropertyChanged(nameof(CurrentModel));
            ProductCalibrationViewModel.Refresh();
        }

        protected override bool AreTheSame()
        {
            // One difference is enough to decide equal or not, so the comparison stops at the
            // first one found.
            var config = new ComparisonConfig {MaxDifferences = 1};
            var comparer = new CompareLogic(config);
            // Needs a non-null CurrentModel; ProductData.Index selects the matching original in
            // ProductDatasOrig.
            var result = comparer.Compare(_rabbitController.ProductDatasOrig[CurrentModel.ProductData.Index], CurrentModel.ProductData);
            return result.AreEqual;
        }

        protected override void WriteControllerData()
        {
            try
            {
                // Edits are made through a binding proxy, so the plain ProductData is taken out
                // before sorting and saving; if the cast fails, newVersion is null and sorting is
                // skipped.
                var newVersion = (DataBindingFactory.IsProxy(CurrentModel.ProductData)
                    ? DataBindingFactory.GetUnproxiedInstance(CurrentModel.ProductData)
                    : CurrentModel.ProductData) as ProductData;
                newVersion?.SortCalibrationTblAsc();
                _rabbitController.SaveProduct(newVersion);
                CurrentModel.ProductSaved();
                ProductSaved?.Invoke(this, CurrentModel);
                // Property-changed notifications are raised on the UI dispatcher so bound controls
                // update from the right thread.
                Application.Current.Dispatcher.Invoke(Refresh);
            }
            catch (Exception e)
            {
                Log.Error(e, @"Unable to write Product data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
