/*
 * Polls the controller while the page is active and sends each reading out through the event
 * aggregator to the child views it resolves from the container. Activation reads the system
 * variables once, navigates the SPC region to the chart that matches the mode, publishes the
 * current product, and starts a one-shot timer. Each tick reads run info once, reads SPC data in
 * the format the controller version supports, publishes it, and restarts the timer under a lock it
 * shares with deactivation. Deactivation stops and disposes the timer and saves settings. Binned
 * SPC data is converted to scaled values, so subscribers always receive one shape.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.PubSubEvents;
using BelteTix.WpfUserControls.ViewModels;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Settings = BelteTix.NIR.ModuleHome.Properties.Settings;
using Timer = System.Timers.Timer;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class LiveSpcViewModel: BindableBase, IActiveAware, IDestructible
    {
        /// <summary>
        /// Key under which the system variables are passed to the SPC chart view on navigation.
        /// </summary>
        public static string SystemVarParameterName = "SysVariables";
        private readonly IRegionManager _regionManager;
        private readonly HomeRabbitController _rabbitController;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// One-shot timer created on each activation and set to null on deactivation; a null timer
        /// is what stops the poll loop from restarting.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Held while the timer is restarted on the poll thread or stopped and disposed on
        /// deactivation, so a finishing poll never starts a disposed timer.
        /// </summary>
        private readonly object _timerLock = new object();

        /// <summary>
        /// Read on the first poll and kept for the life of the instance; null means it has not been
        /// read yet.
        /// </summary>
        private CurrentRunInfo _currentRunInfo;
        private bool _isActive;
        private HistogramAlarmCountsViewModel _histogramAlarmCountsViewModel;
        private CurrentRunInfoViewModel _currentRunInfoViewModel;
        private HomeProductSpcChartViewModel _homeProductSpcChartViewModel;
        private ChangeProductViewModel _changeProductViewModel;
        private Visibility _isOffline = Visibility.Collapsed;
        private ConstituentValueViewModel _constituentValueViewModel;
        private TemperatureValueViewModel _temperatureValueViewModel;
        /// <summary>
        /// Re-read on every activation. Its scaled range drives the bin conversion, and its cal
        /// filter picks the first or second measurement set.
        /// </summary>
        private ProductData _currentProduct;
        /// <summary>
        /// Null until first read; once it is set, later activations skip both the read and the SPC
        /// view navigation.
        /// </summary>
        private SystemVariables _sysVar;


        public LiveSpcViewModel(IRegionManager regionManager, 
            IEventAggregator eventAggregator,
            HomeRabbitController rabbitController, 
            IContainerProvider provider)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            // Registers with LiveCharts, globally, how MeasureModel points map to X and Y, which
            // any chart plotting that type relies on.
            Charting.For<MeasureModel>(
                Mappers.Xy<MeasureModel>()
                    .X(model => model.XValue)
                    .Y(model => model.YValue));
            
            // Each child is resolved from the container here and destroyed again in Destroy.
            HistogramAlarmCountsViewModel = provider.Resolve<HistogramAlarmCountsViewModel>();
            CurrentRunInfoViewModel = provider.Resolve<CurrentRunInfoViewModel>();
            HomeProductSpcChartViewModel = provider.Resolve<HomeProductSpcChartViewModel>();
            ChangeProductViewModel = provider.Resolve<ChangeProductViewModel>();
            TemperatureValueViewModel = provider.Resolve<TemperatureValueViewModel>();
            ConstituentValueViewModel = provider.Resolve<ConstituentValueViewModel>();
            // The constituent view computes its statistics from the SPC values the chart publishes.
            ConstituentValueViewModel.Initialize(
                ConstituentValueViewModel.CalcStatsMethod.SpcData);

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

        public ChangeProductViewModel ChangeProductViewModel
        {
            get => _changeProductViewModel;
            set => SetProperty(ref _changeProductViewModel, value);
        }

        public HomeProductSpcChartViewModel HomeProductSpcChartViewModel
        {
            get => _homeProductSpcChartViewModel;
            set => SetProperty(ref _homeProductSpcChartViewModel, value);
        }

        public CurrentRunInfoViewModel CurrentRunInfoViewModel
        {
            get => _currentRunInfoViewModel;
            set => SetProperty(ref _currentRunInfoViewModel, value);
        }

        public HistogramAlarmCountsViewModel HistogramAlarmCountsViewModel
        {
            get => _histogramAlarmCountsViewModel;
            set => SetProperty(ref _histogramAlarmCountsViewModel, value);
        }

        public Visibility IsOffline
        {
            get => _isOffline;
            set => SetProperty(ref _isOffline, value);
        }


        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                // Activation finishes its work before IsActiveChanged is raised, and it reports
                // failures through the exception event instead of throwing.
                if (_isActive)
                {
                    InitializeModel();
                }
                else
                {
                    // After this block the timer is null, so a poll still running finds nothing to
                    // restart and the loop ends.
                    lock (_timerLock)
                    {
                        _timer?.Stop();
                        _timer?.Dispose();
                        _timer = null;
                    }
                    // Settings are saved on every deactivation.
                    Settings.Default.Save();
                }

                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsActiveChanged;
        
        private void InitializeModel()
        {
            try
            {
                if (_sysVar == null)
                {
                    _sysVar = _rabbitController.ReadControllerSysVar();
                    InjectSpcView();
                }
                // The product is read again on each activation and published before the timer
                // starts, so subscribers have it before the first SPC reading.
                _currentProduct = _rabbitController.ReadCurrentProduct();
                _eventAggregator?.GetEvent<NewProductRunningEvent>().Publish(
                    new ProductChangedPayload(_currentProduct,this,true));

                // With AutoReset false the timer fires once, and each poll restarts it when done.
                // Reads therefore never overlap, and the poll rate is the gap after each read, not
                // a fixed period. Elapsed runs on a thread-pool thread, not the UI thread.
                _timer = new Timer(Settings.Default.SpcPollRate) {AutoReset = false};
                // The handler is attached before Start, so even a short poll period cannot tick
                // before it is there.
                _timer.Elapsed += (sender, args) =>
                {
                    ReadControllerAndUpdateView();
                };
                _timer.Start();
            }
            catch (Exception e)
            {
                // A failure before Start leaves polling off until the page is activated again.
                _eventAggregator?.GetEvent<ExceptionRaisedEvent>().Publish(
                    new ExceptionRaisedEventArgs(e));
            }
        }

        private void InjectSpcView()
        {
            // The system variables go along as a navigation parameter, and scan-frame mode selects
            // the scan-frame chart instead of the standard one.
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add(SystemVarParameterName, _sysVar);
            _regionManager.RequestNavigate(HomeRegionNames.SpcRegion,
                _sysVar.IsScanFrameMode ? "ScanFrameSpcChart" : "HomeProductSpcChart", parameters);
        }
        

        private void ReadControllerAndUpdateView()
        {
            try
            {
                // Run info is fetched and published only on the first poll of the instance's life,
                // not on each activation.
                if (_currentRunInfo == null)
                {
                    _currentRunInfo = _rabbitController.ReadCurrentRunInfoData();
                    _eventAggregator?.GetEvent<NewRunInfoDataEvent>()
                        .Publish(new RunInfoChangedPayload(_currentRunInfo, this));                }
                // Controllers that report a version below 1.49 return binned SPC data, which is
                // converted here; newer ones return scaled values directly.
                if (_rabbitController.Version.Version < 1.49)
                {
                    ReadSpcBinMethod();
                }
                else
                {
                    ReadSpcActualMethod();
                }

                // Restarting only after the reads means the next tick comes one poll period after
                // this one finished. An exception above skips the restart, so polling stops until
                // the next activation.
                lock (_timerLock)
                {
                    _timer?.Start();
                }
                
            }
            catch (Exception e)
            {
                _eventAggregator?.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        /// <summary>
        /// Publishes communication counts, the converted SPC values with the current product, the
        /// online flag, the alarm counts, and the latest value with temperature, in that order.
        /// </summary>
        private void ReadSpcBinMethod()
        {
            SpcData spcData = _rabbitController.ReadSpcData();
            
            CommCounts commCounts = new CommCounts
            {
                CrcMsgCount = spcData.CrcMsgCount,
                TimeoutCount = spcData.TimeoutCount,
                GoodMsgCount = spcData.GoodMsgCount,
                InvalidMsgLengthCount = spcData.InvalidMsgLengthCount,
                SentMsgCount = spcData.SentMsgCount
            
            };
            _eventAggregator?.GetEvent<CommCountsDataEvent>().Publish(commCounts);
            
            SpcDataActual actualSPC = ConvertToActual(spcData);
            _eventAggregator?.GetEvent<NewSpcDataEvent>().Publish(new SpcDataArgs(actualSPC,_currentProduct));


            IsOffline = spcData.HostStatusByte1.IsOnline ? Visibility.Collapsed : Visibility.Visible;

            AlarmDataModel alarmModel = new AlarmDataModel
            {
                HighHighCount = spcData.AlarmCounts.HighHighCount,
                HighCount = spcData.AlarmCounts.HighCount,
                LowCount = spcData.AlarmCounts.LowCount,
                LowLowCount = spcData.AlarmCounts.LowLowCount,
                LopCount = spcData.AlarmCounts.LopCount
            };
            _eventAggregator?.GetEvent<NewAlarmCountDataEvent>().Publish(alarmModel);

            RecentDataModel recentModel = new RecentDataModel
            {
                RecentData = spcData.LastValue,
                IsTempSensorPresent = spcData.HostStatusByte1.IsExtSensorPresent,
                TempValue = spcData.ProductTemp
            };
            _eventAggregator?.GetEvent<NewRecentDataEvent>().Publish(recentModel);
        }


        private void ReadSpcActualMethod()
        {
            SpcDataActual spcData = _rabbitController.ReadSpcDataActual();

            
            var commCounts = new CommCounts
            {
                CrcMsgCount = spcData.CommunicationStats.CrcMsgCount,
                TimeoutCount = spcData.CommunicationStats.TimeoutCount,
                GoodMsgCount = spcData.CommunicationStats.GoodMsgCount,
                InvalidMsgLengthCount = spcData.CommunicationStats.InvalidMsgLengthCount,
                SentMsgCount = spcData.CommunicationStats.SentMsgCount
            
            };
            _eventAggregator?.GetEvent<CommCountsDataEvent>().Publish(commCounts);
            
            _eventAggregator?.GetEvent<NewSpcDataEvent>().Publish(new SpcDataArgs(spcData,_currentProduct));


            IsOffline = spcData.HostStatusByte1.IsOnline ? Visibility.Collapsed : Visibility.Visible;

            // A cal filter of 0 selects the first measurement set for both the alarm counts and
            // the recent value below; any other value selects the second.
            ProcessAlarmCounts alarmCounts = _currentProduct.CalFilter == 0
                ? spcData.AlarmCountsM1
                : spcData.AlarmCountsM2;
            var alarmModel = new AlarmDataModel
            {
                HighHighCount = alarmCounts.HighHighCount,
                HighCount = alarmCounts.HighCount,
                LowCount = alarmCounts.LowCount,
                LowLowCount = alarmCounts.LowLowCount,
                LopCount = alarmCounts.LopCount
            };
            _eventAggregator?.GetEvent<NewAlarmCountDataEvent>().Publish(alarmModel);

            ProcessMeasuredValues processValues = _currentProduct.CalFilter == 0
                ? spcData.ProcessValuesM1
                : spcData.ProcessValuesM2;
            var recentModel = new RecentDataModel
            {
                RecentData = processValues.LastScaledValue,
                IsTempSensorPresent = spcData.HostStatusByte1.IsExtSensorPresent,
                TempValue = spcData.ProductTemp
            };
            _eventAggregator?.GetEvent<NewRecentDataEvent>().Publish(recentModel);
        }

        private SpcDataActual ConvertToActual(SpcData spcData)
        {
            // IndexOfEndMarker gives the count of valid points; a full buffer has no marker, so
            // all 100 points are valid.
            int pointCount = spcData.IsPartiallyFull ? spcData.IndexOfEndMarker : spcData.SpcDataPts.Length;
            // Bin indices become the centre of their bin across 100 bins. With a range of 0 to 10
            // the pitch is 0.1, so point 25 becomes 25 times 0.1 plus 0.05 plus 0, which is 2.55.
            double binPitch = (_currentProduct.MaxScaledValue - _currentProduct.MinScaledValue) / 100d;

            // Every slot starts as the empty marker, and only the first pointCount slots are
            // overwritten below, so pointCount must not exceed SampleCount.
            var scaledData = new double[SpcDataActual.SampleCount];
            for (int i = 0; i < scaledData.Length; i++)
            {
                scaledData[i] = ProcessMeasuredValues.EmptyMarker;
            }

            for (int i = 0; i < pointCount; i++)
            {
                scaledData[i] = spcData.SpcDataPts[i] * binPitch + binPitch / 2 + _currentProduct.MinScaledValue;
            }

            // Both measurement sets get the same alarm counts and the same scaled array instance.
            // Only the raw value differs: Cal1 for the first set and Cal2 for the second. The
            // location data is all zeros.
            return new SpcDataActual
            {
                HostStatusByte1 = spcData.HostStatusByte1,
                HostStatusByte2 = spcData.HostStatusByte2,
                CommunicationStats = new CommunicationStats
                {
                    CrcMsgCount = spcData.CrcMsgCount,
                    GoodMsgCount = spcData.GoodMsgCount,
                    InvalidMsgLengthCount = spcData.InvalidMsgLengthCount,
                    SentMsgCount = spcData.SentMsgCount,
                    TimeoutCount = spcData.TimeoutCount
                },
                AlarmCountsM1 = spcData.AlarmCounts,
                AlarmCountsM2 = spcData.AlarmCounts,
                ProcessValuesM1 = new ProcessMeasuredValues
                {
                    LastLopValue = spcData.LopValue,
                    LastRawValue = spcData.Cal1Value,
                    LastScaledValue = spcData.LastValue,
                    MinScaledValue = spcData.MinScaledValue,
                    MaxScaledValue = spcData.MaxScaledValue,
                    ScaledData = scaledData
                },
                ProcessValuesM2 = new ProcessMeasuredValues
                {
                    LastLopValue = spcData.LopValue,
                    LastRawValue = spcData.Cal2Value,
                    LastScaledValue = spcData.LastValue,
                    MinScaledValue = spcData.MinScaledValue,
                    MaxScaledValue = spcData.MaxScaledValue,
                    ScaledData = scaledData
                },
                ProductTemp = spcData.ProductTemp,
                LocationData = new short[SpcDataActual.SampleCount]
            };
        }
        
        
        /// <summary>
        /// Only the child view models are destroyed here, the temperature view model among them,
        /// as the histogram pages do.
        /// </summary>
        public void Destroy()
        {
            // child viewmodels
            HomeProductSpcChartViewModel?.Destroy();
            CurrentRunInfoViewModel?.Destroy();
            ChangeProductViewModel?.Destroy();
            ConstituentValueViewModel?.Destroy();
            HistogramAlarmCountsViewModel?.Destroy();
            TemperatureValueViewModel?.Destroy();
        }
    }
}
