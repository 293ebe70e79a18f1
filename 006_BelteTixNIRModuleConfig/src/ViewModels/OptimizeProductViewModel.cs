/*
 * Drives the live optimize-product screen: while active it polls the controller and fans the
 * results out as event-aggregator events to child view models it resolves and later destroys.
 * Activation reads the system variables once they can be read (choosing the histogram view), reads
 * and publishes the current product, then starts a one-shot timer. Every third tick reads the
 * sample tally, the other ticks read SPC data, and each read restarts the timer only on success.
 * Controllers below 1.49 return binned SPC data, which is converted using the product's scale
 * range. Deactivation discards the timer and saves settings; saving sorts the calibration table,
 * then writes and republishes the product.
 */
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.Persistence;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using BelteTix.NIR.ModuleConfig.Views;
using BelteTix.WpfUserControls.PubSubEvents;
using BelteTix.WpfUserControls.ViewModels;
using KellermanSoftware.CompareNetObjects;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Regions;
using System;
using System.Timers;
using System.Windows;
using Region = Prism.Regions.Region;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class OptimizeProductViewModel : ConfigControllerViewModelBase, IActiveAware, IDestructible, IRegionMemberLifetime
    {
        private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of every controller read and write here, and of the original product copies that
        /// AreTheSame compares against.
        /// </summary>
        private readonly ConfigRabbitController _rabbitController;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        #region Fields

        /// <summary>
        /// Collapsed hides the offline indicator; the SPC reads switch it to Visible whenever the
        /// controller status byte reports not online.
        /// </summary>
        private Visibility _isOffline = Visibility.Collapsed;

        private bool _isActive;
        /// <summary>
        /// Null until the first successful read; a non-null value also marks that the histogram
        /// view has been injected, so later activations skip both.
        /// </summary>
        private SystemVariables _sysVariables;
        /// <summary>
        /// One-shot polling timer, created on activation and stopped, disposed and nulled on
        /// deactivation; after that the null-conditional restarts in the read methods do nothing.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Tick counter that spreads reads across ticks: a multiple of 3 reads the sample tally,
        /// anything else reads SPC data.
        /// </summary>
        private int _count;
        /// <summary>
        /// Product being edited; its scale range drives bin conversion and its CalFilter picks the
        /// M1 or M2 values sent to the dashboard.
        /// </summary>
        private ProductData _productData;
        private OptimizeProductSpcChartViewModel _optimizeProductSpcChartViewModel;
        private OptimizeProductCalTableViewModel _optimizeProductCalTableViewModel;
        private OptimizeProductSettingsViewModel _optimizeProductSettingsViewModel;
        private ConstituentValueViewModel _constituentValueViewModel;
        private TemperatureValueViewModel _temperatureValueViewModel;
        private HistogramAlarmCountsViewModel _histogramAlarmCountsViewModel;
        private RawSensorValuesViewModel _rawSensorValuesViewModel;
        #endregion Fields

        public OptimizeProductViewModel(ConfigRabbitController rabbitController, IEventAggregator eventAggregator,
            IDialogCoordinator dialogCoordinator, IContainerProvider provider, IRegionManager regionManager) : base(dialogCoordinator)
        {
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));

            // Clears the controller's sample tally; the histogram reflects it after a later tally
            // read.
            ResetHistogramCmd = new DelegateCommand(ResetSampleHistogram);

            // Child view models are resolved here and released together in Destroy.
            OptimizeProductSpcChartViewModel = provider.Resolve<OptimizeProductSpcChartViewModel>();
            OptimizeProductCalTableViewModel = provider.Resolve<OptimizeProductCalTableViewModel>();

            OptimizeProductSettingsViewModel = provider.Resolve<OptimizeProductSettingsViewModel>();

            // Histogram subscribes to AlarmCount updates
            HistogramAlarmCountsViewModel = provider.Resolve<HistogramAlarmCountsViewModel>();
            RawSensorValuesViewModel = provider.Resolve<RawSensorValuesViewModel>();
            TemperatureValueViewModel = provider.Resolve<TemperatureValueViewModel>();
            ConstituentValueViewModel = provider.Resolve<ConstituentValueViewModel>();

            // The statistics come from the SPC chart, which publishes them as it receives new data.
            ConstituentValueViewModel.Initialize(ConstituentValueViewModel.CalcStatsMethod.SpcData);
        }

        #region Properties

        /// <summary>
        /// Set by Prism's region handling when the view gains or loses activity; true starts
        /// reading and polling, false tears the timer down.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                // Listeners are notified before initialization, so they see the new state even if
                // reading the controller fails.
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
                if (_isActive)
                {
                    InitializeModel();
                }
                else
                {
                    _timer?.Stop();
                    _timer?.Dispose();
                    _timer = null;
                    // Application settings are persisted on each deactivation.
                    Properties.Settings.Default.Save();
                }
            }
        }

        public event EventHandler IsActiveChanged;
        /// <summary>
        /// False lets the region remove this view when it is navigated away from, rather than keep
        /// it alive.
        /// </summary>
        public bool KeepAlive => false;
       
        public Visibility IsOffline
        {
            get => _isOffline;
            set => SetProperty(ref _isOffline, value);
        }

        public DelegateCommand ResetHistogramCmd { get; set; }

        public ProductData ProductData
        {
            get => _productData;
            set => SetProperty(ref _productData, value);
        }

        public ConstituentValueViewModel ConstituentValueViewModel
        {
            get => _constituentValueViewModel;
            set => SetProperty(ref _constituentValueViewModel, value);
        }

        public TemperatureValueViewModel TemperatureValueViewModel
        {
            get => _temperatureValueViewModel;
            set => SetProperty(ref _temperatureValueViewModel, value);
        }

        public HistogramAlarmCountsViewModel HistogramAlarmCountsViewModel
        {
            get => _histogramAlarmCountsViewModel;
            set => SetProperty(ref _histogramAlarmCountsViewModel, value);
        }

        public RawSensorValuesViewModel RawSensorValuesViewModel
        {
            get => _rawSensorValuesViewModel;
            set => SetProperty(ref _rawSensorValuesViewModel, value);
        }

        public OptimizeProductCalTableViewModel OptimizeProductCalTableViewModel
        {
            get => _optimizeProductCalTableViewModel;
            set => SetProperty(ref _optimizeProductCalTableViewModel, value);
        }

        public OptimizeProductSettingsViewModel OptimizeProductSettingsViewModel
        {
            get => _optimizeProductSettingsViewModel;
            set => SetProperty(ref _optimizeProductSettingsViewModel, value);
        }

        public OptimizeProductSpcChartViewModel OptimizeProductSpcChartViewModel
        {
            get => _optimizeProductSpcChartViewModel;
            set => SetProperty(ref _optimizeProductSpcChartViewModel, value);
        }

        #endregion Properties

        /// <summary>
        /// Returns true when the edited product matches the controller's original copy stored at
        /// the same Index.
        /// </summary>
        protected override bool AreTheSame()
        {
            // this is the way I do it because products read could be to a virtual or a live controller
            CompareLogic comparer = new CompareLogic();
            // Comparison stops at the first difference because only AreEqual is used.
            comparer.Config.MaxDifferences = 1;

            // Requires ProductData to be loaded, since its Index selects the original copy to
            // compare with.
            ComparisonResult result = comparer.Compare(_rabbitController.ProductDatasOrig[ProductData.Index], ProductData);

            return result.AreEqual;
        }

        #region Private Methods

        /// <summary>
        /// Runs on every activation: system variables are fetched until one read succeeds, while
        /// the current product and a fresh timer come every time. Any exception is logged and
        /// published, and no timer is started.
        /// </summary>
        private void InitializeModel()
        {
            try
            {
                if (_sysVariables == null)
                {
                    _sysVariables = _rabbitController.ReadControllerSysVar();
                    // Without system variables the histogram view can't be chosen, so nothing else
                    // is read and no polling starts; the next activation tries again.
                    if (_sysVariables == null)
                        return;

                    InjectHistogramView();
                }
                // Re-read on every activation, replacing any unsaved edits held here, and
                // published with this view model as the sender.
                ProductData = _rabbitController.ReadCurrentProduct();
                _eventAggregator.GetEvent<NewProductRunningEvent>()
                    .Publish(new ProductChangedPayload(ProductData, this, true));

                // AutoReset false fires Elapsed once; each read method restarts the timer at its
                // end, so reads never overlap and the interval counts from the end of the previous
                // read.
                _timer = new Timer(Properties.Settings.Default.HistogramPollRate)
                {
                    AutoReset = false
                };
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so controller reads
                // and event publishing run off the UI thread.
                _timer.Elapsed += (sender, args) =>
                {
                    ReadControllerData();
                };
                _timer.Start();
            }
            catch (Exception e)
            {
                Log.Error(e,
                    $"Unable to read controller for System Variables/Current Product.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// When the system variables report scan-frame mode the histogram region shows the
        /// scan-frame histogram view, otherwise the standard histogram.
        /// </summary>
        private void InjectHistogramView()
        {
            _regionManager.RequestNavigate(ConfigRegionNames.OptimizeHistRegion,
                _sysVariables.IsScanFrameMode ? nameof(OptimizeProductScanFrameHistogram) : nameof(OptimizeProductHistogram));
        }

        private void ReadControllerData()
        {
            // Incremented before the test, so ticks 1 and 2 read SPC data, tick 3 the tally, ticks
            // 4 and 5 SPC data, tick 6 the tally, and so on.
            _count++;
            if (_count % 3 == 0)
            {
                ReadControllerSampleTally();
            }
            else
            {               
                // there is a bug in prior to 1.49, reading spc data will give M2 values when M1 is set
                if (_rabbitController.Version.Version < 1.49)
                {
                    // Binned data is converted locally using the product's scale range before
                    // publishing.
                    ReadControllerSpcBinMethod();
                }
                else
                {
                    // Newer controllers return scaled values directly, so no conversion is needed.
                    ReadControllerSpcActualMethod();
                }
            }          
                
        }

        /// <summary>
        /// Publishes the raw tally, then the same alarm counts repackaged as an AlarmDataModel for
        /// alarm-count listeners.
        /// </summary>
        private void ReadControllerSampleTally()
        {
            try
            {
                TallyData data = _rabbitController.ReadSampleTally();
                _eventAggregator.GetEvent<NewTallyDataEvent>().Publish(data);

                AlarmDataModel model = new AlarmDataModel
                {
                    HighHighCount = data.AlarmCounts.HighHighCount,
                    HighCount = data.AlarmCounts.HighCount,
                    LowCount = data.AlarmCounts.LowCount,
                    LowLowCount = data.AlarmCounts.LowLowCount,
                    LopCount = data.AlarmCounts.LopCount
                };
                _eventAggregator.GetEvent<NewAlarmCountDataEvent>().Publish(model);
                // Restarted only after both events publish; a failed read publishes the exception
                // and leaves the timer stopped.
                _timer?.Start();
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Only clears the tally on the controller; the displayed histogram changes when a later
        /// tally read publishes new data.
        /// </summary>
        private void ResetSampleHistogram()
        {
            try
            {
                _rabbitController.ClearSampleTally();
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Reads binned SPC data, converts it with ConvertToActual, then publishes it the same way
        /// as ReadControllerSpcActualMethod.
        /// </summary>
        private void ReadControllerSpcBinMethod()
        {
            try
            {
                SpcData spcDataBin = _rabbitController.ReadSpcData();
                SpcDataActual spcData = ConvertToActual(spcDataBin);

                // Visible shows the offline indicator when the host status byte says the
                // controller is not online.
                IsOffline = (spcData.HostStatusByte1.IsOnline ? Visibility.Collapsed : Visibility.Visible);

                _eventAggregator.GetEvent<NewSpcDataEvent>()
                    .Publish(new SpcDataArgs(spcData, _productData));

                // CalFilter M1 selects the M1 values and anything else M2; after conversion both
                // sets carry the same LastScaledValue, so either gives the same recent value.
                ProcessMeasuredValues calValues = _productData.CalFilter == (byte)CalFilterMode.M1
                    ? spcData.ProcessValuesM1
                    : spcData.ProcessValuesM2;

                //send new measure data to dashboard (recentdata)
                RecentDataModel model = new RecentDataModel
                {
                    RecentData = calValues.LastScaledValue,
                    IsTempSensorPresent = spcData.HostStatusByte1.IsExtSensorPresent,
                    TempValue = spcData.ProductTemp
                };

                _eventAggregator?.GetEvent<NewRecentDataEvent>().Publish(model);
                _timer?.Start();
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Reads already-scaled SPC data from controllers at 1.49 or later and publishes SPC,
        /// offline status and recent-value updates.
        /// </summary>
        private void ReadControllerSpcActualMethod()
        {
            try
            {
                SpcDataActual spcData = _rabbitController.ReadSpcDataActual();
                IsOffline = (spcData.HostStatusByte1.IsOnline ? Visibility.Collapsed : Visibility.Visible);

                _eventAggregator.GetEvent<NewSpcDataEvent>()
                    .Publish(new SpcDataArgs(spcData, _productData));

                // Here the M1 and M2 sets come from the controller separately, so CalFilter
                // decides which last value the dashboard shows.
                ProcessMeasuredValues calValues = _productData.CalFilter == (byte)CalFilterMode.M1
                    ? spcData.ProcessValuesM1
                    : spcData.ProcessValuesM2;

                // send new measure data to dashboard (recentdata)
                RecentDataModel model = new RecentDataModel
                {
                    RecentData = calValues.LastScaledValue,
                    IsTempSensorPresent = spcData.HostStatusByte1.IsExtSensorPresent,
                    TempValue = spcData.ProductTemp
                };

                _eventAggregator?.GetEvent<NewRecentDataEvent>().Publish(model);
                _timer?.Start();
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        // The RABBIT produces bins, which are not what is to be displayed to the user. Bins could be based on scaled and/or getting bin results without knowing the scale is pointless. This method hopefully is a compromise that is better than using pure bin results.
        private SpcDataActual ConvertToActual(SpcData spcData)
        {
            // A full buffer has no end marker, so all 100 points are valid.
            int lastIndex = spcData.IsPartiallyFull ? spcData.IndexOfEndMarker : spcData.SpcDataPts.Length;

            // Splits the product's scale range into 100 bins mapped to their centres, e.g. Min 10
            // and Max 20 give width 0.1, so bin 0 becomes 10.05 and bin 99 becomes 19.95.
            double binWidth = (_productData.MaxScaledValue - _productData.MinScaledValue) / 100.0;

            // Every slot starts as EmptyMarker so samples at or after lastIndex read as empty;
            // lastIndex must not exceed SampleCount.
            double[] scaledData = new double[SpcDataActual.SampleCount];
            for (int i = 0; i < scaledData.Length; i++)
            {
                scaledData[i] = ProcessMeasuredValues.EmptyMarker;
            }

            for (int i = 0; i < lastIndex; i++)
            {
                // Bin number times width, plus half a width for the bin centre, offset by the
                // scale minimum.
                scaledData[i] = (spcData.SpcDataPts[i] * binWidth) + (binWidth / 2) + _productData.MinScaledValue;
            }

            // Bin data carries one set of alarm counts and one last value, so M1 and M2 get
            // identical values and even share the same ScaledData array; only LastRawValue
            // differs, Cal1Value versus Cal2Value.
            return new SpcDataActual()
            {
                HostStatusByte1 = spcData.HostStatusByte1,
                HostStatusByte2 = spcData.HostStatusByte2,
                CommunicationStats = new CommunicationStats()
                {
                    CrcMsgCount = spcData.CrcMsgCount,
                    GoodMsgCount = spcData.GoodMsgCount,
                    InvalidMsgLengthCount = spcData.InvalidMsgLengthCount,
                    SentMsgCount = spcData.SentMsgCount,
                    TimeoutCount = spcData.TimeoutCount
                },
                AlarmCountsM1 = spcData.AlarmCounts,
                AlarmCountsM2 = spcData.AlarmCounts,
                ProcessValuesM1 = new ProcessMeasuredValues()
                {
                    LastLopValue = spcData.LopValue,
                    LastRawValue = spcData.Cal1Value,
                    LastScaledValue = spcData.LastValue,
                    MinScaledValue = spcData.MinScaledValue,
                    MaxScaledValue = spcData.MaxScaledValue,
                    ScaledData = scaledData
                },
                ProcessValuesM2 = new ProcessMeasuredValues()
                {
                    LastLopValue = spcData.LopValue,
                    LastRawValue = spcData.Cal2Value,
                    LastScaledValue = spcData.LastValue,
                    MinScaledValue = spcData.MinScaledValue,
                    MaxScaledValue = spcData.MaxScaledValue,
                    ScaledData = scaledData
                },
                ProductTemp = spcData.ProductTemp,
                LocationData = new short[SpcDataActual.SampleCount] // not used
            };
        }

        /// <summary>
        /// Sorts the calibration table ascending, writes the product to the controller, then
        /// republishes it so subscribers see what was saved; failures are published, not thrown.
        /// </summary>
        protected override void WriteControllerData()
        {
            try
            {
                ProductData?.SortCalibrationTblAsc();
                _rabbitController.SaveProduct(ProductData);

                _eventAggregator.GetEvent<NewProductRunningEvent>()
                    .Publish(new ProductChangedPayload(ProductData, this, true));
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Called by Prism when the view is removed; passes the teardown on to each child view
        /// model resolved in the constructor.
        /// </summary>
        public void Destroy()
        {
            OptimizeProductSpcChartViewModel?.Destroy();
            OptimizeProductCalTableViewModel?.Destroy();
            OptimizeProductSettingsViewModel?.Destroy();
            HistogramAlarmCountsViewModel?.Destroy();
            RawSensorValuesViewModel?.Destroy();
            ConstituentValueViewModel?.Destroy();
            TemperatureValueViewModel?.Destroy();
        }
        #endregion Private Methods
    }
}
