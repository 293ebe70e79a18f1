/*
 * Lets the user choose which product the controller runs and which label is active in each of
 * three option slots, and keeps that choice in step with the controller. The view model subscribes
 * to NewRunInfoDataEvent on the UI thread. The first event it did not publish itself loads the
 * label lists and the product list from HomeRabbitController. Every such event then aligns the
 * selections with the run info and with the controller's active product. Saving writes
 * ActiveProductArgs, reads the run info back, and publishes both a run-info event and a
 * product-changed event with itself as publisher, so its own handler skips the echo. Controller
 * failures are published on ExceptionRaisedEvent rather than thrown, and Destroy ends the
 * subscription.
 */
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class ChangeProductViewModel : BindableBase, IRegionMemberLifetime, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly HomeRabbitController _rabbitController;
        /// <summary>
        /// Holds the NewRunInfoDataEvent subscription; Destroy disposes it so the aggregator stops
        /// calling UpdateViewModel on a discarded instance.
        /// </summary>
        private readonly SubscriptionToken _token;
        /// <summary>
        /// Name of the first entry, index 255, in each label list; that entry stands for no label
        /// chosen in the slot.
        /// </summary>
        private const string NoSelection = "";

        #region Properties & Fields
        private ProductData _selectedProduct;

        private string _opt1Title;
        private string _opt2Title;
        private string _opt3Title;

        private byte _selectedOpt1LblIndex;
        private byte _selectedOpt2LblIndex;
        private byte _selectedOpt3LblIndex;

        /// <summary>
        /// Set only after the label lists, system variables and products have all been read in one
        /// pass; until then each incoming event retries the read.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// The last system variables read; its ProductCount decides how many products are requested
        /// from the controller.
        /// </summary>
        private SystemVariables _sysVar;

        private ObservableCollection<ProductData> _products = new ObservableCollection<ProductData>();
        private string _currentProductName = "Unknown";

        private ObservableCollection<OptLabelEntry> _opt1LblDict = new ObservableCollection<OptLabelEntry>();
        private ObservableCollection<OptLabelEntry> _opt2LblDict = new ObservableCollection<OptLabelEntry>();
        private ObservableCollection<OptLabelEntry> _opt3LblDict = new ObservableCollection<OptLabelEntry>();

        private Visibility _opt1IsEnabled = Visibility.Collapsed;
        private Visibility _opt2IsEnabled = Visibility.Collapsed;
        private Visibility _opt3IsEnabled = Visibility.Collapsed;
        #endregion

        public ChangeProductViewModel(IEventAggregator eventAggregator, HomeRabbitController rabbitController)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));

            // UpdateViewModel changes collections and properties bound to the view, so it is
            // delivered on the UI thread whatever thread publishes.
            _token = _eventAggregator.GetEvent<NewRunInfoDataEvent>().Subscribe(UpdateViewModel, ThreadOption.UIThread);

            // The command is enabled only while a product is selected.
            ChangeProductCmd = new DelegateCommand(SaveToController, CanSave);
        }

        /// <summary>
        /// With false, the region removes this view when it is deactivated, so a later visit gets a
        /// fresh instance that reads the controller again.
        /// </summary>
        public bool KeepAlive => false;

        public DelegateCommand ChangeProductCmd { get; private set; }

        public ProductData SelectedProduct
        {
            get { return _selectedProduct; }
            set
            {
                SetProperty(ref _selectedProduct, value);
                // Makes the bound button query CanSave again; otherwise the button would keep its
                // old state when the selection becomes null or stops being null.
                ChangeProductCmd.RaiseCanExecuteChanged();
            }
        }
        
        public ObservableCollection<ProductData> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }

        public Visibility Opt1IsEnabled
        {
            get { return _opt1IsEnabled; }
            set { SetProperty(ref _opt1IsEnabled, value); }
        }

        public Visibility Opt2IsEnabled
        {
            get { return _opt2IsEnabled; }
            set { SetProperty(ref _opt2IsEnabled, value); }
        }

        public Visibility Opt3IsEnabled
        {
            get { return _opt3IsEnabled; }
            set { SetProperty(ref _opt3IsEnabled, value); }
        }

        public string Opt1Title
        {
            get { return _opt1Title; }
            set { SetProperty(ref _opt1Title, value); }
        }

        public string Opt2Title
        {
            get { return _opt2Title; }
            set { SetProperty(ref _opt2Title, value); }
        }

        public string Opt3Title
        {
            get { return _opt3Title; }
            set { SetProperty(ref _opt3Title, value); }
        }

        public string CurrentProductName
        {
            get { return _currentProductName; }
            set { SetProperty(ref _currentProductName, value); }
        }

        public ObservableCollection<OptLabelEntry> Opt1LblDict
        {
            get { return _opt1LblDict; }
            set { SetProperty(ref _opt1LblDict, value); }
        }

        public ObservableCollection<OptLabelEntry> Opt2LblDict
        {
            get { return _opt2LblDict; }
            set { SetProperty(ref _opt2LblDict, value); }
        }

        public ObservableCollection<OptLabelEntry> Opt3LblDict
        {
            get { return _opt3LblDict; }
            set { SetProperty(ref _opt3LblDict, value); }
        }

        /// <summary>
        /// One choice in a label list. Index is the position of the label in the controller's label
        /// array, or 255 for the no-label entry, and it is the value written back on save.
        /// </summary>
        public class OptLabelEntry : BindableBase
        {
            private string _name;
            private byte _index;

            public string Name
            {
                get { return _name; }
                set { SetProperty(ref _name, value); }
            }

            public byte Index
            {
                get { return _index; }
                set { SetProperty(ref _index, value); }
            }
        }

        /// <summary>
        /// Holds an OptLabelEntry.Index, not a list position. For example, labels "A", blank and
        /// "C" give entries 255, 0 and 2, so choosing "C" stores 2.
        /// </summary>
        public byte SelectedOpt1LblIndex
        {
            get { return _selectedOpt1LblIndex; }
            set { SetProperty(ref _selectedOpt1LblIndex, value); }
        }

        public byte SelectedOpt2LblIndex
        {
            get { return _selectedOpt2LblIndex; }
            set { SetProperty(ref _selectedOpt2LblIndex, value); }
        }

        public byte SelectedOpt3LblIndex
        {
            get { return _selectedOpt3LblIndex; }
            set { SetProperty(ref _selectedOpt3LblIndex, value); }
        }

        private bool CanSave()
        {
            return SelectedProduct != null;
        }

        private void SaveToController()
        {
            try
            {
                // A collapsed slot sends 255 whatever is selected. For example, if slot 2 is
                // collapsed and SelectedOpt2LblIndex is 3, Option2LabelIndex is still 255.
                var args = new ActiveProductArgs
                {
                    ProductIndex = SelectedProduct.Index,
                    Option1LabelIndex = Opt1IsEnabled == Visibility.Visible ? SelectedOpt1LblIndex : (byte)255,
                    Option2LabelIndex = Opt2IsEnabled == Visibility.Visible ? SelectedOpt2LblIndex : (byte)255,
                    Option3LabelIndex = Opt3IsEnabled == Visibility.Visible ? SelectedOpt3LblIndex : (byte)255
                };
                _rabbitController.WriteControllerActiveProductSettings(args);

                // Read data from controller & publish it to NewRunInfoDataEvent subscribers
                var info = _rabbitController.ReadCurrentRunInfoData();
                // Because this instance is the publisher, its own UpdateViewModel ignores the
                // event, while other subscribers such as CurrentRunInfoViewModel update from the
                // fresh data.
                _eventAggregator.GetEvent<NewRunInfoDataEvent>().Publish(new RunInfoChangedPayload(info, this));

                // changedByUser marks this product change as one made from this page.
                _eventAggregator.GetEvent<NewProductRunningEvent>().Publish(new ProductChangedPayload(SelectedProduct, this, changedByUser: true));
            }
            catch (Exception e)
            {
                // A failure stops the remaining steps. For example, if the write succeeds but the
                // read-back fails, neither event is published.
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        private void UpdateViewModel(RunInfoChangedPayload data)
        {
            // Skips events that SaveToController published, since the selections here already
            // match them.
            if (data.Publisher.Equals(this)) return;

            // The lists are read until one read succeeds; a failed read is published and leaves
            // the selections as they are until the next event.
            if (!_isInitialized)
            {
                ReadCurrentProductSettings();
                if (!_isInitialized) return;
            }

            // A label name that is not in the list, or no label, selects the 255 NoSelection entry.
            SelectedOpt1LblIndex = Opt1LblDict.Where(pair => string.Equals(pair.Name, data.RunInfo.OptLabel1)).Select(pair => pair.Index).DefaultIfEmpty((byte)255).First();
            SelectedOpt2LblIndex = Opt2LblDict.Where(pair => string.Equals(pair.Name, data.RunInfo.OptLabel2)).Select(pair => pair.Index).DefaultIfEmpty((byte)255).First();
            SelectedOpt3LblIndex = Opt3LblDict.Where(pair => string.Equals(pair.Name, data.RunInfo.OptLabel3)).Select(pair => pair.Index).DefaultIfEmpty((byte)255).First();
            // The product the controller runs now is read on every event, since another page may
            // have changed it. If its index is out of range, the selection becomes null and the
            // save command is disabled.
            try
            {
                // The controller's product index is used directly as a position in Products. For
                // example, with 4 products an index of 4 or more gives a null selection.
                var productIndex = _rabbitController.ReadControllerActiveProductSettings().ProductIndex;
                SelectedProduct = productIndex < Products.Count ? Products[productIndex] : null;
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Reads the label lists, system variables and product list from the controller and marks
        /// the view model initialized. Any failure is published, and the lists may be left partly
        /// filled until the next read refills them.
        /// </summary>
        private void ReadCurrentProductSettings()
        {
            try
            {
                FillOpt1Labels();
                FillOpt2Labels();
                FillOpt3Labels();

                _sysVar = _rabbitController.ReadControllerSysVar();
                // Products are fetched before the list is cleared, so a failed fetch leaves the
                // earlier list in place.
                var products = _rabbitController.ReadControllerProducts(_sysVar.ProductCount);
                // The same collection instance is refilled rather than replaced, so bindings to
                // Products stay attached.
                Products.Clear();
                Products.AddRange(products);
                // Reached only when every read above succeeded.
                _isInitialized = true;
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Rebuilds the slot 1 list: first the 255 entry, then one entry for each non-blank label,
        /// keyed by its array position. Blank slots are skipped, so the indexes can have gaps; for
        /// example, "A", a blank label and "C" give 255, 0 and 2.
        /// </summary>
        private void FillOpt1Labels()
        {
            var settings = _rabbitController.ReadControllerOptLbl1Settings();
            Opt1Title = settings.LabelTitle;
            // A collapsed slot is hidden in the view, and SaveToController sends 255 for it.
            Opt1IsEnabled = settings.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            // The list is cleared first so a repeated read does not duplicate entries.
            Opt1LblDict.Clear();
            Opt1LblDict.Add(new OptLabelEntry { Index = 255, Name = NoSelection });
            for (int n = 0; n < settings.Labels.Length; n++)
            {
                if (!string.IsNullOrWhiteSpace(settings.Labels[n]))
                {
                    Opt1LblDict.Add(new OptLabelEntry { Index = Convert.ToByte(n), Name = settings.Labels[n] });
                }
            }
        }

        /// <summary>
        /// Same steps as FillOpt1Labels, using the slot 2 settings.
        /// </summary>
        private void FillOpt2Labels()
        {
            var settings = _rabbitController.ReadControllerOptLbl2Settings();
            Opt2Title = settings.LabelTitle;
            Opt2IsEnabled = settings.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            Opt2LblDict.Clear();
            Opt2LblDict.Add(new OptLabelEntry { Index = 255, Name = NoSelection });
            for (int n = 0; n < settings.Labels.Length; n++)
            {
                if (!string.IsNullOrWhiteSpace(settings.Labels[n]))
                {
                    Opt2LblDict.Add(new OptLabelEntry { Index = Convert.ToByte(n), Name = settings.Labels[n] });
                }
            }
        }

        /// <summary>
        /// Same steps as FillOpt1Labels, using the slot 3 settings.
        /// </summary>
        private void FillOpt3Labels()
        {
            var settings = _rabbitController.ReadControllerOptLbl3Settings();
            Opt3Title = settings.LabelTitle;
            Opt3IsEnabled = settings.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            Opt3LblDict.Clear();
            Opt3LblDict.Add(new OptLabelEntry { Index = 255, Name = NoSelection });
            for (int n = 0; n < settings.Labels.Length; n++)
            {
                if (!string.IsNullOrWhiteSpace(settings.Labels[n]))
                {
                    Opt3LblDict.Add(new OptLabelEntry { Index = Convert.ToByte(n), Name = settings.Labels[n] });
                }
            }
        }

        /// <summary>
        /// Disposing the token unsubscribes UpdateViewModel from NewRunInfoDataEvent.
        /// </summary>
        public void Destroy()
        {
            _token?.Dispose();
        }
    }
}
