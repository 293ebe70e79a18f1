/*
 * Coordinates a product list and a product detail view, loading products from the controller each
 * time the view becomes active. The constructor resolves both child view models from the container
 * and wires their events: a selection in the list becomes the detail's CurrentModel, clearing or
 * pasting refreshes the detail, and a save in the detail refreshes that entry in the list. On
 * activation the system variables are read first, because their ProductCount sets how many
 * products are read. Each ProductData is then wrapped in a ProductModel and handed to the list.
 * Read failures are logged and published as ExceptionRaisedEvent.
 */
using System;
using System.Collections.Generic;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.Models;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ProductShellViewModel : BindableBase, IActiveAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ConfigRabbitController _rabbitController;
        /// <summary>
        /// Holds the ProductModel wrappers that are handed to the list view model.
        /// </summary>
        private readonly List<ProductModel> _products = new List<ProductModel>();
        private bool _isActive;
        private ProductDetailViewModel _productDetailViewModel;
        private ProductListViewModel _productListViewModel;
        /// <summary>
        /// Starts as a fresh instance, so ReadControllerProducts still has an object to read
        /// ProductCount from if the system-variable read fails.
        /// </summary>
        private SystemVariables _systemVariables = new SystemVariables();

        public ProductShellViewModel(IEventAggregator eventAggregator, ConfigRabbitController rabbitController, IContainerProvider provider)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));

            ProductDetailViewModel = provider.Resolve<ProductDetailViewModel>();
            ProductListViewModel = provider.Resolve<ProductListViewModel>();
            ProductListViewModel.SelectedProductChanged += (s, a) => ProductDetailViewModel.CurrentModel = a;
            ProductListViewModel.SelectedProductCleared += (sender, data) => ProductDetailViewModel.Refresh();
            ProductListViewModel.SelectedProductPaste += (sender, data) => ProductDetailViewModel.Refresh();
            ProductDetailViewModel.ProductSaved += (s, a) => ProductListViewModel.Refresh(a);
        }

        public ProductDetailViewModel ProductDetailViewModel
        {
            get => _productDetailViewModel;
            set => SetProperty(ref _productDetailViewModel, value);
        }

        public ProductListViewModel ProductListViewModel
        {
            get => _productListViewModel;
            set => SetProperty(ref _productListViewModel, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                // IsActiveChanged fires on both activation and deactivation; data is loaded only
                // when the view becomes active.
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
                if (!IsActive) return;
                GetControllerData();
            }
        }

        public event EventHandler IsActiveChanged;

        private void GetControllerData()
        {
            // Must run before the product read, which loops up to _systemVariables.ProductCount.
            ReadControllerSysVar();
            ReadControllerProducts().ForEach(x => _products.Add(new ProductModel(x)));
            ProductListViewModel.FillProductList(_products);
        }

        private void ReadControllerSysVar()
        {
            try
            {
                _systemVariables = _rabbitController.ReadControllerSysVar();
            }
            catch (Exception e)
            {
                Log.Error(e, @"Unable to read system variables.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        private List<ProductData> ReadControllerProducts()
        {
            var result = new List<ProductData>();
            try
            {
                // Products are read one index at a time; if a read throws, the list keeps the
                // products read before it and those are still shown.
                for (byte index = 0; index < _systemVariables.ProductCount; index++)
                {
                    result.Add(_rabbitController.ReadProductAt(index));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, @"Unable to read product data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }

            return result;
        }

        /// <summary>
        /// False lets the region remove this view when it is deactivated.
        /// </summary>
        public bool KeepAlive => false;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
