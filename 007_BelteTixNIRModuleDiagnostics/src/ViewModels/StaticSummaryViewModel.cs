/*
 * Polls one sensor through DiagnosticRabbitController while its view is active and publishes the
 * results for the other diagnostic view models. Activation stops online measurements, reads the
 * controller version and starts a one-shot timer; each tick reads the sensor, fetches its
 * configuration on a first read, publishes comm counts, judges validity, publishes the reading and
 * rearms the timer. Deactivation disposes the timer and restarts online measurements. An address
 * change in settings restarts the wait and forces a new first read.
 */
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleDiagnostics.Controllers;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Views;
using NLog;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Interfaces;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.WpfUserControls.PubSubEvents;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class StaticSummaryViewModel : BindableBase, IActiveAware, IRegionMemberLifetime, IDisposable
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly DiagnosticRabbitController _rabbitController;
        private readonly IEventAggregator _eventAggregator;
        private readonly IFlyoutManager _flyoutManager;
        private Timer _timer;
        private SensorReading _reading;
        private bool _isActive;
        private bool _isReadPaused;
        private bool _isValid;
        /// <summary>
        /// Starts at 255, so a first reading whose SequenceNo is 255 already counts as a repeat and
        /// gets _retryCount 1; any other first value sets the count to 0.
        /// </summary>
        private byte _previousSeqNo = 255;
        private int _retryCount;
        /// <summary>
        /// Set on activation and on an address change, cleared at the end of a tick that did not
        /// throw; while set, the tick reads and publishes the sensor configuration.
        /// </summary>
        private bool _isFirstRead;
        private SensorConfiguration _sensorConfiguration;
        private bool _supportsExtended;
        private Visibility _isInvalidReading = Visibility.Collapsed;
        private Visibility _isOnline = Visibility.Collapsed;



        public StaticSummaryViewModel(DiagnosticRabbitController rabbitController, IEventAggregator eventAggregator, IFlyoutManager flyoutManager)
        {
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _flyoutManager = flyoutManager ?? throw new ArgumentNullException(nameof(flyoutManager));

            // Pausing does not stop the timer; paused ticks just rearm it, so reading resumes at
            // the next tick after unpausing.
            PauseCmd = new DelegateCommand(() => { IsReadPaused = !IsReadPaused; });
            ShowSensorDetailsCmd = new DelegateCommand(OpenSensorDetailsView);
            
            // With Prism's default Subscribe, ChangeGain runs on the publisher's thread, and its
            // rethrown errors go back to the publishing code.
            _eventAggregator.GetEvent<ChangeSensorGainEvent>().Subscribe(ChangeGain);
            Properties.Settings.Default.PropertyChanged += DefaultPropertyChanged;
        }

        private ControllerVersion _version = new ControllerVersion();

        
        public Visibility IsInvalidReading
        {
            get => _isInvalidReading;
            set => SetProperty(ref _isInvalidReading, value);
        }
        public Visibility IsOnline
        {
            get => _isOnline;
            set => SetProperty(ref _isOnline, value);
        }
        public bool IsReadPaused
        {
            get => _isReadPaused;
            set => SetProperty(ref _isReadPaused, value);
        }
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }
        /// <summary>
        /// Changes are saved at once but take effect only when the timer is rearmed, because each
        /// tick copies StaticPollRate into the interval.
        /// </summary>
        public double PollRate
        {
            get => Properties.Settings.Default.StaticPollRate;
            set
            {
                Properties.Settings.Default.StaticPollRate = value;
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Saving a new address goes through the shared settings, whose PropertyChanged reaches
        /// DefaultPropertyChanged and restarts the read cycle.
        /// </summary>
        public byte Rs485Address
        {
            get => Properties.Settings.Default.StaticRs485Address;
            set
            {
                Properties.Settings.Default.StaticRs485Address = value;
                Properties.Settings.Default.Save();
            }
        }

        public DelegateCommand PauseCmd { get; private set; }
        public DelegateCommand ShowSensorDetailsCmd { get; private set; }
        public SensorReading Reading
        {
            get { return _reading; }
            set { SetProperty(ref _reading, value); }
        }
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // The field is stored and IsActiveChanged raised before polling starts or stops,
                // and this happens on every set, even when the value does not change.
                _isActive = value;

                IsActiveChanged?.Invoke(this, new EventArgs());

                try
                {
                    if (_isActive)
                    {
                        // Online measurements stop, then the version is read, then the timer is
                        // built; if either call throws, no timer is created and the error is
                        // published below.
                        StopOnlineMeasurements();
                        _version = ReadVersion();
                        _isFirstRead = true;
                        // With AutoReset false the timer fires once per Start, so a tick finishes
                        // and rearms before the next can begin and ticks never overlap; the
                        // interval is in milliseconds and must be positive, or the constructor
                        // throws.
                        _timer = new Timer(Properties.Settings.Default.StaticPollRate)
                        {
                            AutoReset = false
                        };
                        // The handler is attached before Start, so even a short interval cannot
                        // tick before it is there.
                        _timer.Elapsed += (sender, args) => { ReadControllerSensorReadings(); };
                        _timer.Start();
                    }
                    else if (!_isActive && _timer != null)
                    {
                        // This branch needs an existing timer, so clearing IsActive on a view
                        // model that never started polling only raises the event.
                        _timer?.Stop();
                        _timer?.Dispose();
                        _timer = null;
                        StartOnlineMeasurements();
                        Properties.Settings.Default.Save();
                    }
                }
                catch (Exception e)
                {
                    // Activation errors are published on ExceptionRaisedEvent instead of escaping
                    // the setter.
                    _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
                }
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// False tells Prism to remove the view from its region when it is deactivated rather than
        /// keep it.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Before the first read completes, this passes a null configuration and false, which
        /// StaticStatusViewModel treats as nothing to show.
        /// </summary>
        private void OpenSensorDetailsView()
        {
            var parameters = new FlyoutParameters();
            parameters.AddParameter(StaticStatusViewModel.SupportsExtendedData, _supportsExtended);
            parameters.AddParameter(StaticStatusViewModel.SensorConfig, _sensorConfiguration);
            _flyoutManager?.OpenFlyoutViaNavService(FlyoutRegionNames.FlyoutRegion, "StaticStatus",
                parameters);
        }

        private void StartOnlineMeasurements()
        {
            // Each of these wrappers logs a controller failure and rethrows it; the IsActive
            // setter and the timer tick catch what they raise and publish it on
            // ExceptionRaisedEvent.
            try
            {
                _rabbitController.StartOnlineMeasurements();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to start online measurement.");
                throw;
            }
        }

        private void StopOnlineMeasurements()
        {
            try
            {
                _rabbitController.StopOnlineMeasurements();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to stop online measurement.");
                throw;
            }
        }

        private ControllerVersion ReadVersion()
        {
            try
            {
                return _rabbitController.Version;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable read controller version.");
                throw;
            }
        }

        private SensorConfiguration ReadSensorConfiguration()
        {
            try
            {
                // The address is read from settings at call time, the same source the tick just
                // used for its reading.
                return _rabbitController.ReadSensorConfig(Properties.Settings.Default.StaticRs485Address);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable read sensor configuration.");
                throw;
            }
        }

        private void ReadControllerSensorReadings()
        {
            try
            {
                if (IsReadPaused)
                {
                    _timer?.Start();
                    return;
                }

                Log.Debug("Reading sensor at {0}.", Properties.Settings.Default.StaticRs485Address);
                // Reading is set, and its change notification raised, on the timer's thread-pool
                // thread.
                Reading = _rabbitController.ReadSensorReadings(Properties.Settings.Default.StaticRs485Address);

                if (_isFirstRead)
                {
                    // Controllers at 1.49 or later read the full configuration from the sensor;
                    // older ones get a minimal configuration built from the reading itself.
                    if (_version.Version >= 1.49)
                    {
                        _sensorConfiguration = ReadSensorConfiguration();
                        // Extended data needs sensor firmware above 1.12, so 1.13 and 2.00 qualify
                        // and 1.12 does not.
                        if (_sensorConfiguration.VersionMajor > 1 || (_sensorConfiguration.VersionMajor == 1 && _sensorConfiguration.VersionMinor > 12))
                        {
                            _supportsExtended = true;
                        }
                    }
                    else
                    {
                        // Only calibration date and version come from the reading, so
                        // _supportsExtended stays as it was.
                        _sensorConfiguration = new SensorConfiguration
                        {
                            CalibrationDate = Reading.CalibrationDate,
                            VersionMajor = Reading.VersionMajor,
                            VersionMinor = Reading.VersionMinor
                        };
                    }

                    _eventAggregator.GetEvent<SensorConfigReadEvent>()
                        .Publish(new SensorConfigReadEventArgs(_sensorConfiguration, _supportsExtended));
                }

                var results = new CommCounts
                {
                    CrcMsgCount = Reading.CrcMsgCount,
                    TimeoutCount = Reading.TimeoutCount,
                    GoodMsgCount = Reading.GoodMsgCount,
                    InvalidMsgLengthCount = Reading.InvalidMsgLengthCount,
                    SentMsgCount = Reading.SentMsgCount
                };

                _eventAggregator.GetEvent<CommCountsDataEvent>().Publish(results);

                // This reads the controller's Version property again rather than the _version
                // cached at activation. Below 1.34 a reading is valid unless major and minor are
                // both zero, and _retryCount is not touched.
                if (_rabbitController.Version.Version < 1.34)
                {
                    Reading.IsValidReading = _rabbitController.Version.MajorVersion != 0 ||
                                             _rabbitController.Version.MinorVersion != 0;
                }
                else
                {
                    // A repeated SequenceNo counts as a retry. With StaticRetryCount 3 and
                    // sequence numbers 6, 7, 7, 7, 7, 7 the counts are 0, 0, 1, 2, 3, 4, so only
                    // the last read is invalid.
                    if (_previousSeqNo == Reading.SequenceNo)
                    {
                        _retryCount++;
                    }
                    else
                    {
                        _retryCount = 0;
                    }

                    _previousSeqNo = Reading.SequenceNo;

                    Reading.IsValidReading = _retryCount <= Properties.Settings.Default.StaticRetryCount;
                }

                IsInvalidReading = Reading.IsValidReading ? Visibility.Collapsed : Visibility.Visible;
                IsValid = Reading.IsValidReading;

                // Subscribers get the first read, any read with a new sequence number and every
                // invalid read; repeats still within the allowance are not republished. Below 1.34
                // _retryCount is left at its starting 0, so every reading goes out.
                if (_isFirstRead || _retryCount == 0 || !IsValid)
                {
                    _eventAggregator.GetEvent<NewSensorReadingsEvent>().Publish(Reading);
                }

                _isFirstRead = false;

                if (_timer != null)
                {
                    _timer.Interval = Properties.Settings.Default.StaticPollRate;
                }

                _timer?.Start();
            }
            catch (Exception ex)
            {
                // After a failure the timer is not restarted, so polling stops until IsActive is
                // set true again or an address change restarts the existing timer.
                Log.Error(ex, "Unable to read the sensor values.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(ex));
            }
        }

        /// <summary>
        /// Writes the gain to the address given in the event, which may differ from the address
        /// being polled; failures are logged and rethrown.
        /// </summary>
        private void ChangeGain(SensorGainArgs args)
        {
            try
            {
                Log.Debug("Change sensor raw gain at address {0} to {1}", args.Rs485Address, args.Gain);
                _rabbitController.WriteSensorConfiguration(args.Rs485Address, args.Gain);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to write sensor configuration.");
                throw;
            }
        }

        /// <summary>
        /// Changing the address restarts the wait, so the first read at the new address comes a
        /// full interval later, and reads the new sensor's configuration as a first read does.
        /// </summary>
        private void DefaultPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the address setting matters here; a new poll rate is picked up when a tick
            // rearms the timer.
            if (e.PropertyName == nameof(Properties.Settings.Default.StaticRs485Address))
            {
                _isFirstRead = true;
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Interval = Properties.Settings.Default.StaticPollRate;
                    _timer.Start();
                }
            }
        }

        public void Dispose()
        {
            // The settings object outlives this view model, so its handler is removed here.
            Properties.Settings.Default.PropertyChanged -= DefaultPropertyChanged;
        }
    }
}
