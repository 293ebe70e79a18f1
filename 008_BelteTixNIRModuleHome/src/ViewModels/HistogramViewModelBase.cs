/*
 * Polls an instrument controller for histogram tallies and passes each result on as events that
 * the child view models and the histogram chart consume. Activation reads the current product,
 * picks the chart view for the histogram region, announces the product and starts a one-shot
 * timer. Each timer tick reads run info once, then reads tally data, publishes comm counts,
 * histogram, alarm counts and recent values, and rearms the timer. Subclasses decide where tallies
 * and run info come from by implementing the two abstract readers. Deactivation stops and disposes
 * the timer under the lock the poll also takes, then saves settings.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Events;
using Prism.Navigation;
using NLog;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using BelteTix.WpfUserControls.PubSubEvents;
using BelteTix.WpfUserControls.ViewModels;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.ModuleHome.Properties;
using BelteTix.NIR.Controller.Common;
using BelteTix.WpfUserControls.Models;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public abstract class HistogramViewModelBase : BindableBase, IActiveAware, IDestructible
    {
        private readonly IRegionManager _regionManager;
        protected readonly IEventAggregator EventAggregator;
        private readonly HomeRabbitController _rabbitController;
        /// <summary>
        /// One-shot poll timer: null until the first activation and after each deactivation, and
        /// replaced by a new instance on every activation.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Held while the timer is restarted on the poll thread or stopped and disposed on
        /// deactivation, so a finishing poll never starts a disposed timer.
        /// </summary>
        private readonly object _timerLock = new object();
        private string _productLabel;
        private bool _isActive;
        /// <summary>
        /// Set on the first poll and never cleared here, so run info is read and published once per
        /// instance.
        /// </summary>
        private CurrentRunInfo _currentRunInfo;

        private HistogramStatsViewModel _histogramStatsViewModel;
        private HistogramAlarmCountsViewModel _histogramAlarmCountsViewModel;
        private CurrentRunInfoViewModel _currentRunInfoViewModel;
        private ChangeProductViewModel _changeProductViewModel;
        private ConstituentValueViewModel _constituentValueViewModel;
        private TemperatureValueViewModel _temperatureValueViewModel;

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

        public HistogramStatsViewModel HistogramStatsViewModel
        {
            get => _histogramStatsViewModel;
            set => SetProperty(ref _histogramStatsViewModel, value);
        }

        public string ProductLabel
        {
            get => _productLabel;
            set => SetProperty(ref _productLabel, value);
        }



        /// <summary>
        /// Starts collapsed, so the offline indicator stays hidden until a poll reports the device
        /// is not online.
        /// </summary>
        private Visibility _isOffline = Visibility.Collapsed;
        public Visibility IsOffline
        {
            get => _isOffline;
            set => SetProperty(ref _isOffline, value);
        }

        /// <summary>
        /// The container provider is used only here, to resolve the six child view models that the
        /// page binds to.
        /// </summary>
        public HistogramViewModelBase(IRegionManager regionManager,
            IEventAggregator eventAggregator, HomeRabbitController rabbitController, IContainerProvider provider)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            EventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            HistogramStatsViewModel = provider.Resolve<HistogramStatsViewModel>();
            HistogramAlarmCountsViewModel = provider.Resolve<HistogramAlarmCountsViewModel>();
            CurrentRunInfoViewModel = provider.Resolve<CurrentRunInfoViewModel>();
            ChangeProductViewModel = provider.Resolve<ChangeProductViewModel>();
            TemperatureValueViewModel = provider.Resolve<TemperatureValueViewModel>();
            ConstituentValueViewModel = provider.Resolve<ConstituentValueViewModel>();
            // Constituent statistics come from the histogram that every page built on this base
            // publishes.
            ConstituentValueViewModel.Initialize(ConstituentValueViewModel.CalcStatsMethod.HistogramData);

        }

        /// <summary>
        /// Prism sets this as region activation changes, and the work for each state finishes
        /// before IsActiveChanged is raised.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if (_isActive)
                {
                    InitializeModel();

                }
                else
                {
                    lock (_timerLock)
                    {
                        _timer?.Stop();
                        _timer?.Dispose();
                        _timer = null;
                    }
                    // Persists user settings on every deactivation, including HistogramPollRate,
                    // which is read at activation.
                    Settings.Default.Save();
                }

                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Passes teardown to each child view model; the null-conditional calls skip any child that
        /// is not set.
        /// </summary>
        public void Destroy()
        {

            CurrentRunInfoViewModel?.Destroy();
            ChangeProductViewModel?.Destroy();
            HistogramStatsViewModel?.Destroy();
            HistogramAlarmCountsViewModel?.Destroy();
            ConstituentValueViewModel?.Destroy();
            TemperatureValueViewModel?.Destroy();
        }

        /// <summary>
        /// Any failure while reading the product, navigating or publishing goes out as
        /// ExceptionRaisedEvent before the timer is created, so no polling happens until the next
        /// activation.
        /// </summary>
        private void InitializeModel()
        {
            try
            {
                var product = _rabbitController.ReadCurrentProduct();
                ProductLabel = product?.ProductLabel;

                //this logic is required for determining what view
                //to inject into the hist region
                InjectHistView(product.HostStatusByte1.IsScanFrameMode);
                EventAggregator?.GetEvent<NewProductRunningEvent>().Publish(new ProductChangedPayload(product, this, true));

                // HistogramPollRate is the interval in milliseconds; with AutoReset off each tick
                // fires once, so polls never overlap and the next one is armed only after the
                // previous one finishes.
                _timer = new Timer(Settings.Default.HistogramPollRate);
                _timer.AutoReset = false;
                // The handler is attached before Start, so even a short interval cannot tick
                // before it is there.
                _timer.Elapsed += (sender, args) => ReadControllerAndUpdateView();
                _timer.Start();
            }
            catch (Exception ex)
            {
                EventAggregator?.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(ex));
            }
        }

        private void InjectHistView(bool isScanFrameMode)
        {
            // Scan-frame mode shows "ScanFrameHistChart"; every other mode shows
            // "HomeProductHistogram".
            _regionManager.RequestNavigate(HomeRegionNames.HistRegion, isScanFrameMode ? "ScanFrameHistChart" : "HomeProductHistogram");
        }



        /// <summary>
        /// Runs on a thread-pool thread from the timer's Elapsed event, not on the UI thread, so
        /// the events below are published from that thread.
        /// </summary>
        private void ReadControllerAndUpdateView()
        {

            try
            {
                //only happens once to load meta data
                if (_currentRunInfo == null)
                {
                    _currentRunInfo = ReadRunInfo();
                    EventAggregator?.GetEvent<NewRunInfoDataEvent>().Publish(new RunInfoChangedPayload(_currentRunInfo, this));
                }
                var tallyData = ReadTallyData();



                // Copies the tally's communication counters into the type that CommCountsDataEvent
                // carries.
                var commCounts = new CommCounts
                {
                    CrcMsgCount = tallyData.CrcMsgCount,
                    TimeoutCount = tallyData.TimeoutCount,
                    GoodMsgCount = tallyData.GoodMsgCount,
                    InvalidMsgLengthCount = tallyData.InvalidMsgLengthCount,
                    SentMsgCount = tallyData.SentMsgCount,
                };
                EventAggregator?.GetEvent<CommCountsDataEvent>().Publish(commCounts);
                HistogramArgs histArgs;

                // Scan-frame bins become fractions, so a bin of 2500 becomes 2.5; other modes turn
                // each bin into an int with Convert.ToInt32. The min and max scaled values pass
                // through unchanged in both cases.
                if (tallyData.HostStatusByte1.IsScanFrameMode)
                {
                    histArgs = new HistogramArgs(tallyData.MinScaledValue, tallyData.MaxScaledValue,
                        tallyData.Histogram.Select(x => x / 1000.0).ToArray());
                }
                else
                {
                    histArgs = new HistogramArgs(tallyData.MinScaledValue, tallyData.MaxScaledValue,
                        tallyData.Histogram.Select(Convert.ToInt32).ToArray());
                }

                EventAggregator?.GetEvent<RefreshHistogramEvent>().Publish(histArgs);

                // Visible only when the status byte reports the device as not online.
                IsOffline = tallyData.HostStatusByte1.IsOnline ? Visibility.Collapsed : Visibility.Visible;
                var alarm = new AlarmDataModel
                {
                    HighHighCount = tallyData.AlarmCounts.HighHighCount,
                    HighCount = tallyData.AlarmCounts.HighCount,
                    LowCount = tallyData.AlarmCounts.LowCount,
                    LowLowCount = tallyData.AlarmCounts.LowLowCount,
                    LopCount = tallyData.AlarmCounts.LopCount

                };

                EventAggregator?.GetEvent<NewAlarmCountDataEvent>().Publish(alarm);

                var recentData = new RecentDataModel
                {
                    RecentData = tallyData.LastValue,
                    IsTempSensorPresent = tallyData.HostStatusByte1.IsExtSensorPresent,
                    TempValue = tallyData.ProductTemp
                };
                EventAggregator?.GetEvent<NewRecentDataEvent>().Publish(recentData);



                // Rearms under the lock: after deactivation _timer is null and nothing restarts.
                // Because the restart is inside the try, a poll that throws leaves the timer
                // stopped until the next activation.
                lock (_timerLock)
                {
                    _timer?.Start();
                }
            }
            catch (Exception ex)
            {
                EventAggregator?.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(ex));
            }
        }

        /// <summary>
        /// Called on every poll, from the timer thread.
        /// </summary>
        protected abstract TallyData ReadTallyData();
        /// <summary>
        /// Called only on an instance's first poll.
        /// </summary>
        protected abstract CurrentRunInfo ReadRunInfo();

    }
}
