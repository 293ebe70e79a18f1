/*
 * Drives the I/O test screen: while the view is active it takes the controller offline, polls the
 * digital inputs on a one-shot timer, and writes checkbox states and analog output values straight
 * to the controller. Setting IsActive to true runs Initialize, which calls SetOffline and starts
 * polling. Setting it to false stops the timer, drops the calibration subscriptions and calls
 * SetOnline. Each poll reads an Opto22States snapshot and copies its eight bits into the DioStatus
 * objects the view binds to. Analog calibration runs in a flyout opened by CalibrateChannelCmd,
 * and its results come back as events on the shared aggregator. Every controller call is wrapped
 * so that failures are published as ExceptionRaisedEvent instead of being thrown.
 */
using System;
using System.Timers;
using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Interfaces;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Controllers;
using BelteTix.NIR.ModuleDiagnostics.Properties;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using NLog;


namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class IOtestViewModel : BindableBase, IActiveAware, IDisposable, IRegionMemberLifetime
    {
        #region Private Fields
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IEventAggregator _eventAggregator;
        private readonly DiagnosticRabbitController _controller;
        private readonly IFlyoutManager _flyoutManager;
        /// <summary>
        /// One-shot poll timer that each Initialize creates anew. AutoReset is false, so the next
        /// tick is scheduled only after ReadControllerAndUpdateView finishes, and a tick never
        /// overlaps a read still in progress.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Checkbox states for output bits 0 to 6. Each setter sends all seven together through
        /// SetDiscreteOutputState.
        /// </summary>
        private bool _portBBit0IsChecked;
        private bool _portBBit1IsChecked;
        private bool _portBBit2IsChecked;
        private bool _portBBit3IsChecked;
        private bool _portBBit4IsChecked;
        private bool _portBBit5IsChecked;
        private bool _portBBit6IsChecked;
        private bool _isActive;
        /// <summary>
        /// Becomes true only after StopOnlineMeasurements succeeds. SetOffline and SetOnline check
        /// it to skip calls that would repeat the current mode.
        /// </summary>
        private bool _isOffline;

        /// <summary>
        /// Input bits 0 to 7 shown by the view. Each poll keeps these instances and only overwrites
        /// their CurrentValue, so change notifications come from DioStatus, not from the PortBBitN
        /// properties.
        /// </summary>
        private DioStatus _portBBit0 = new DioStatus();
        private DioStatus _portBBit1 = new DioStatus();
        private DioStatus _portBBit2 = new DioStatus();
        private DioStatus _portBBit3 = new DioStatus();
        private DioStatus _portBBit4 = new DioStatus();
        private DioStatus _portBBit5 = new DioStatus();
        private DioStatus _portBBit6 = new DioStatus();
        private DioStatus _portBBit7 = new DioStatus();

        /// <summary>
        /// Both analog outputs start at 4.0, which SetAnalogOutputState logs as milliamps. Nothing
        /// is written to the controller until a setter runs.
        /// </summary>
        private double _ao1Value = 4.0;
        private double _ao2Value = 4.0;

        #endregion

        #region C'tor / D'tor
        public IOtestViewModel(IEventAggregator eventAggregator, 
            DiagnosticRabbitController controller, IFlyoutManager flyoutManager)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _flyoutManager = flyoutManager ?? throw new ArgumentNullException(nameof(flyoutManager));
            // The command parameter is the analog channel number, which is passed on to the
            // calibration flyout.
            CalibrateChannelCmd = new DelegateCommand<object>(OpenCalibrateView);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Key passed to OpenFlyoutViaNavService to select the calibration flyout.
        /// </summary>
        public const string CalibrateAoKey = "CalibrateAoChannel";
        public DelegateCommand<object> CalibrateChannelCmd { get; set; }
        public bool IsOffline
        {
            get { return _isOffline; }
            set { SetProperty(ref _isOffline, value); }
        }

        public double Ao1Value
        {
            get { return _ao1Value; }
            set
            {
                SetProperty(ref _ao1Value, value);
                // Writes channel 0 on every assignment, even when SetProperty reports no change,
                // so setting the same value again repeats the write.
                SetAnalogOutputState(0, value);
            }
        }

        public double Ao2Value
        {
            get { return _ao2Value; }
            set
            {
                SetProperty(ref _ao2Value, value);
                // Ao2Value drives channel 1; the channel numbers passed to WriteAo are zero-based.
                SetAnalogOutputState(1, value);
            }
        }

        /// <summary>
        /// The flag is stored before the write, so SetDiscreteOutputState reads the new value. Bits
        /// 1 to 6 repeat the same pattern.
        /// </summary>
        public bool PortBBit0IsChecked
        {
            get => _portBBit0IsChecked;
            set
            {
                SetProperty(ref _portBBit0IsChecked, value);
                SetDiscreteOutputState();
            }
        }
        public bool PortBBit1IsChecked
        {
            get => _portBBit1IsChecked;
            set
            {
                SetProperty(ref _portBBit1IsChecked, value);
                SetDiscreteOutputState();
            }
        }
        public bool PortBBit2IsChecked
        {
            get => _portBBit2IsChecked;
            set
            {
                SetProperty(ref _portBBit2IsChecked, value);
                SetDiscreteOutputState();
            }
        }
        public bool PortBBit3IsChecked
        {
            get => _portBBit3IsChecked;
            set
            {
                SetProperty(ref _portBBit3IsChecked, value);
                SetDiscreteOutputState();
            }
        }
        public bool PortBBit4IsChecked
        {
            get => _portBBit4IsChecked;
            set
            {
                SetProperty(ref _portBBit4IsChecked, value);
                SetDiscreteOutputState();
            }
        }
        public bool PortBBit5IsChecked
        {
            get => _portBBit5IsChecked;
            set
            {
                SetProperty(ref _portBBit5IsChecked, value);
                SetDiscreteOutputState();
            }
        }
        public bool PortBBit6IsChecked
        {
            get => _portBBit6IsChecked;
            set
            {
                SetProperty(ref _portBBit6IsChecked, value);
                SetDiscreteOutputState();
            }
        }

        /// <summary>
        /// The setters exist for binding, but the poll changes the existing instances instead of
        /// replacing them.
        /// </summary>
        public DioStatus PortBBit0
        {
            get => _portBBit0;
            set => SetProperty(ref _portBBit0, value);
        }
        public DioStatus PortBBit1
        {
            get => _portBBit1;
            set => SetProperty(ref _portBBit1, value);
        }
        public DioStatus PortBBit2
        {
            get => _portBBit2;
            set => SetProperty(ref _portBBit2, value);
        }
        public DioStatus PortBBit3
        {
            get => _portBBit3;
            set => SetProperty(ref _portBBit3, value);
        }
        public DioStatus PortBBit4
        {
            get => _portBBit4;
            set => SetProperty(ref _portBBit4, value);
        }
        public DioStatus PortBBit5
        {
            get => _portBBit5;
            set => SetProperty(ref _portBBit5, value);
        }
        public DioStatus PortBBit6
        {
            get => _portBBit6;
            set => SetProperty(ref _portBBit6, value);
        }
        public DioStatus PortBBit7
        {
            get => _portBBit7;
            set => SetProperty(ref _portBBit7, value);
        }
        /// <summary>
        /// The region framework sets this as the view is shown or hidden. IsActiveChanged is raised
        /// first, before going offline or online and before any subscription change.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                IsActiveChanged?.Invoke(this, new EventArgs());

                // Run when becoming active
                if (_isActive)
                {
                    // Initialize runs before the subscriptions, so the controller is already
                    // offline when the first calibration event can be handled.
                    Initialize();

                    _eventAggregator.GetEvent<UpdateAoCalibrationEvent>().Subscribe(UpdateAoCalibration);
                    _eventAggregator.GetEvent<ChangeAoCalValueEvent>().Subscribe(ChangeAoCalValue);
                    return;
                }

                // Run when becoming inactive
                _timer?.Stop();
                // Pairs with the Subscribe calls above, so a hidden view no longer writes
                // calibration settings or values.
                _eventAggregator.GetEvent<UpdateAoCalibrationEvent>().Unsubscribe(UpdateAoCalibration);
                _eventAggregator.GetEvent<ChangeAoCalValueEvent>().Unsubscribe(ChangeAoCalValue);
                SetOnline();
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// False lets the region remove this view when it is deactivated instead of keeping it
        /// alive.
        /// </summary>
        public bool KeepAlive => false;
        #endregion

        #region Private Methods

        private void Initialize()
        {
            SetOffline();
            // The interval comes from Settings.Default.DioPollRate, in milliseconds as
            // System.Timers.Timer expects.
            _timer = new Timer(Settings.Default.DioPollRate) { AutoReset = false };
            // Elapsed fires on a thread-pool thread, so the controller read and the DioStatus
            // updates run off the UI thread.
            _timer.Elapsed += (sender, args) => ReadControllerAndUpdateView();
            _timer.Start();
        }

        /// <summary>
        /// IsOffline changes only after StopOnlineMeasurements returns. A failed stop leaves it
        /// false, so the next activation tries again.
        /// </summary>
        private void SetOffline()
        {
            try
            {
                if (IsOffline)
                    return;

                _controller.StopOnlineMeasurements();
                IsOffline = true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to go online.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }
        /// <summary>
        /// Mirrors SetOffline: IsOffline becomes false only after StartOnlineMeasurements succeeds.
        /// A failure keeps it true, so a later deactivation retries.
        /// </summary>
        private void SetOnline()
        {
            try
            {
                if (!IsOffline)
                    return;

                _controller.StartOnlineMeasurements();
                IsOffline = false;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to go online.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }

        /// <summary>
        /// One poll step: reads all inputs, copies them into the bound DioStatus objects, then
        /// schedules the next tick.
        /// </summary>
        private void ReadControllerAndUpdateView()
        {
            try
            {
                var data = _controller.ReadDio();
                UpdateViewModel(data);
                // Restarting here, not in a finally block, stops polling after the first failed
                // read instead of repeating the error every tick; a view left during the read
                // stays stopped.
                if (_isActive)
                    _timer?.Start();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to read DIO states.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }


        /// <summary>
        /// Copies Dio00 to Dio07 one-to-one into PortBBit0 to PortBBit7. CurrentValue is typed
        /// object, so each bit is stored boxed.
        /// </summary>
        private void UpdateViewModel(Opto22States data)
        {
            PortBBit0.CurrentValue = data.Dio00;
            PortBBit1.CurrentValue = data.Dio01;
            PortBBit2.CurrentValue = data.Dio02;
            PortBBit3.CurrentValue = data.Dio03;
            PortBBit4.CurrentValue = data.Dio04;
            PortBBit5.CurrentValue = data.Dio05;
            PortBBit6.CurrentValue = data.Dio06;
            PortBBit7.CurrentValue = data.Dio07;
        }

        /// <summary>
        /// Opens the calibration flyout with the channel number and this view model's event
        /// aggregator. Results published on that aggregator's UpdateAoCalibrationEvent and
        /// ChangeAoCalValueEvent reach UpdateAoCalibration and ChangeAoCalValue while the view is
        /// active.
        /// </summary>
        private void OpenCalibrateView(object channelNo)
        {
            var flyoutParameters = new FlyoutParameters();
            flyoutParameters.AddParameter("ChannelNo", channelNo);
            flyoutParameters.AddParameter("EventAggregator", _eventAggregator);
            _flyoutManager?.OpenFlyoutViaNavService(FlyoutRegionNames.FlyoutRegion, 
                CalibrateAoKey, flyoutParameters);
        }

        /// <summary>
        /// Maps the flyout's low and high setpoint/actual pairs onto AoCalibrationSettings and
        /// writes them. In C#'s default unchecked context the (byte) cast keeps only the low 8
        /// bits, so channel numbers are expected within 0 to 255.
        /// </summary>
        private void UpdateAoCalibration(CalibrationResults calResults)
        {
            try
            {
                var settings = new AoCalibrationSettings
                {
                    ChannelNo = (byte) calResults.ChannelNo,
                    LowActual = calResults.LowActual,
                    LowSp = calResults.LowSetpoint,
                    HighActual = calResults.HighActual,
                    HighSp = calResults.HighSetpoint
                };
                _controller.WriteAoCalSettings(settings);
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }

        /// <summary>
        /// Calibration adjustments use the same write path as the analog sliders but with
        /// calChannel set to true, and they leave Ao1Value and Ao2Value unchanged.
        /// </summary>
        private void ChangeAoCalValue(AoOutputArgs args)
        {
            SetAnalogOutputState(args.AoChannelNo, args.AoValue, true);
        }

        /// <summary>
        /// Each toggle rebuilds the whole output state from the checkbox fields. For example,
        /// checking bit 3 while bit 0 is on sends Dio00 and Dio03 as true and the other checkbox
        /// bits as false.
        /// </summary>
        private void SetDiscreteOutputState()
        {
            try
            {
                var state = new Opto22States
                {
                    Dio00 = PortBBit0IsChecked,
                    Dio01 = PortBBit1IsChecked,
                    Dio02 = PortBBit2IsChecked,
                    Dio03 = PortBBit3IsChecked,
                    Dio04 = PortBBit4IsChecked,
                    Dio05 = PortBBit5IsChecked,
                    Dio06 = PortBBit6IsChecked,
                };
                _controller.WriteDio(state);
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }

        /// <summary>
        /// Logs before the write, so the attempted value appears even if WriteAo throws. Failures
        /// are published, not rethrown, so the binding setter that called this never sees the
        /// exception.
        /// </summary>
        private void SetAnalogOutputState(byte channelNo, double value, bool calChannel = false)
        {
            try
            {
                Log.Debug("Set AO {0} to {1} mA.", channelNo, value);
                _controller.WriteAo(channelNo, value, calChannel);
            }
            catch (Exception e)
            {
                 _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }
        #endregion

        /// <summary>
        /// Disposes the current poll timer. The event subscriptions are removed in the IsActive
        /// setter, not here.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
        }
    }

    /// <summary>
    /// Bindable holder for one polled input bit, with CurrentValue carrying the value read from the
    /// controller.
    /// </summary>
    public class DioStatus : BindableBase
    {
        private bool _isError;
        private object _currentValue;

        public bool IsError
        {
            get => _isError;
            set => SetProperty(ref _isError, value);
        }

        public object CurrentValue
        {
            get => _currentValue;
            set => SetProperty(ref _currentValue, value);
        }
    }
}
