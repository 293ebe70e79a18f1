/*
 * Presents sensor health: each NewSensorReadingsEvent replaces Reading, whose setter copies values
 * and error flags into seventeen SingleItemStatus objects and converts the uptime counters to
 * TimeSpans. The status objects are created once in the constructor and then changed in place, so
 * the view binds to their CurrentValue, IsError and IsEnabled. The signal-gain item can also be
 * edited: its ValueChangedCmd turns a changed percentage into a gain and publishes
 * ChangeSensorGainEvent for the reading's RS-485 address. Incoming readings also write to the gain
 * item, and the command tells those updates apart by comparing against the reading's own
 * SensorGainPercent.
 */
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class StaticHealthViewModel : BindableBase
    {
        #region Private Fields

        private SensorReading _reading;
        private SingleItemStatus _vdc24Status;
        private SingleItemStatus _vdc5Status;
        private SingleItemStatus _sensorTempStatus;
        private SingleItemStatus _irCellTempStatus;
        private SingleItemStatus _humidityStatus;
        private SingleItemStatus _coolerCurrentStatus;
        private SingleItemStatus _coolerSetpointStatus;
        private SingleItemStatus _coolerVoltageStatus;
        private SingleItemStatus _motorStatus;
        private SingleItemStatus _signalClippedStatus;

        private SingleItemStatus _microcontrollerStatus;
        private SingleItemStatus _photoeyeStatus;
        private SingleItemStatus _eepromStatus;
        private SingleItemStatus _signalGainStatus;
        private SingleItemStatus _extSensorStatus;
        private SingleItemStatus _irCellStatus;
        private SingleItemStatus _lampStatus;
        private TimeSpan _powerupTimespan;
        private TimeSpan _runtimeTimespan;
        private TimeSpan _lampRuntimeTimespan;
        private TimeSpan _motorRuntimeTimespan;

        #endregion

        #region C'tor
        public StaticHealthViewModel(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
                throw new ArgumentNullException(nameof(eventAggregator));

            // The status objects must exist before the gain command is attached to
            // SignalGainStatus and before any reading arrives, because both use them.
            InitializeSingleStatusItems();
            eventAggregator.GetEvent<NewSensorReadingsEvent>().Subscribe(reading => Reading = reading);

            // Worked case: a reading with SensorGainPercent 50 sets the item's CurrentValue to 50,
            // and the command sees the same value and returns. A user entry of 60 differs, so the
            // gain from CalcGainFromPercent(60) is published with that reading's address.
            SignalGainStatus.ValueChangedCmd = new DelegateCommand<object>(gainPercent =>
            {
                // Without a reading there is no address and no conversion to use, so gain edits
                // made before the first reading are dropped.
                if (Reading == null) return;
                // Equals on the boxed value: gainPercent must be the same type as SensorGainPercent to count
                // as equal.
                if (Reading.SensorGainPercent.Equals(gainPercent)) return;
                
                var gainValue = Reading.CalcGainFromPercent(Convert.ToDouble(gainPercent));
                eventAggregator.GetEvent<ChangeSensorGainEvent>().Publish(new SensorGainArgs()
                {
                    Rs485Address = Reading.Rs485Address,
                    Gain = gainValue
                });
            });
        }

            /// <summary>
            /// Every item starts at 0.0. These assignments run while the no-op default command is
            /// still attached, so they publish nothing.
            /// </summary>
            private void InitializeSingleStatusItems()
            {
                Vdc24Status = new SingleItemStatus{CurrentValue = 0.0};
                Vdc5Status = new SingleItemStatus{CurrentValue = 0.0};
                SensorTempStatus = new SingleItemStatus{CurrentValue = 0.0};
                IrCellTempStatus = new SingleItemStatus{CurrentValue = 0.0};
                HumidityStatus = new SingleItemStatus{CurrentValue = 0.0};
                CoolerCurrentStatus = new SingleItemStatus{CurrentValue = 0.0};
                CoolerSetpointStatus = new SingleItemStatus{CurrentValue = 0.0};
                CoolerVoltageStatus = new SingleItemStatus{CurrentValue = 0.0};
                MotorStatus = new SingleItemStatus{CurrentValue = 0.0};
                SignalClippedStatus = new SingleItemStatus { CurrentValue = 0.0};
                MicrocontrollerStatus = new SingleItemStatus{CurrentValue = 0.0};
                PhotoeyeStatus = new SingleItemStatus{CurrentValue = 0.0};
                EepromStatus = new SingleItemStatus{CurrentValue = 0.0};
                SignalGainStatus = new SingleItemStatus{CurrentValue = 0.0};
                ExtSensorStatus = new SingleItemStatus{CurrentValue = 0.0};
                IrCellStatus = new SingleItemStatus{CurrentValue = 0.0};
                LampStatus = new SingleItemStatus{CurrentValue = 0.0};
            }
        #endregion

        #region Properties
        /// <summary>
        /// SetProperty is followed by an unconditional refresh, so republishing the same reading
        /// object still rewrites every status item and time span.
        /// </summary>
        public SensorReading Reading
        {
            get => _reading;
            set
            {
                SetProperty(ref _reading, value);
                SetSingleStatusItems();
                // PowerUpSeconds counts seconds, while the three meters count minutes; for
                // example, RuntimeMinuteMeter 90 becomes 01:30:00.
                PowerupTimeSpan = TimeSpan.FromSeconds(_reading.PowerUpSeconds);
                RuntimeTimeSpan = TimeSpan.FromMinutes(_reading.RuntimeMinuteMeter);
                MotorRuntimeTimeSpan = TimeSpan.FromMinutes(_reading.MotorMinuteMeter);
                LampRuntimeTimeSpan = TimeSpan.FromMinutes(_reading.LampMinuteMeter);
            }
        }

        /// <summary>
        /// These four spans are derived only in the Reading setter and start as TimeSpan.Zero until
        /// the first reading.
        /// </summary>
        public TimeSpan PowerupTimeSpan
        {
            get => _powerupTimespan;
            set => SetProperty(ref _powerupTimespan, value);
        }

        public TimeSpan RuntimeTimeSpan
        {
            get => _runtimeTimespan;
            set => SetProperty(ref _runtimeTimespan, value);
        }

        public TimeSpan MotorRuntimeTimeSpan
        {
            get => _motorRuntimeTimespan; 
            set => SetProperty(ref _motorRuntimeTimespan, value);
        }
        public TimeSpan LampRuntimeTimeSpan
        {
            get => _lampRuntimeTimespan;
            set => SetProperty(ref _lampRuntimeTimespan, value);
        }

        public SingleItemStatus Vdc24Status
        {
            get => _vdc24Status;
            set => SetProperty(ref _vdc24Status, value);
        }

        public SingleItemStatus Vdc5Status
        {
            get => _vdc5Status;
            set => SetProperty(ref _vdc5Status, value);
        }

        public SingleItemStatus SensorTempStatus
        {
            get => _sensorTempStatus;
            set => SetProperty(ref _sensorTempStatus, value);
        }

        public SingleItemStatus IrCellTempStatus
        {
            get => _irCellTempStatus;
            set => SetProperty(ref _irCellTempStatus, value);
        }

        public SingleItemStatus HumidityStatus
        {
            get => _humidityStatus;
            set => SetProperty(ref _humidityStatus, value);
        }

        public SingleItemStatus CoolerCurrentStatus
        {
            get => _coolerCurrentStatus;
            set => SetProperty(ref _coolerCurrentStatus, value);
        }

        public SingleItemStatus CoolerSetpointStatus
        {
            get => _coolerSetpointStatus;
            set => SetProperty(ref _coolerSetpointStatus, value);
        }

        public SingleItemStatus CoolerVoltageStatus
        {
            get => _coolerVoltageStatus;
            set => SetProperty(ref _coolerVoltageStatus, value);
        }

        public SingleItemStatus MicrocontrollerStatus
        {
            get => _microcontrollerStatus;
            set => SetProperty(ref _microcontrollerStatus, value);
        }

        public SingleItemStatus PhotoeyeStatus
        {
            get => _photoeyeStatus;
            set => SetProperty(ref _photoeyeStatus, value);
        }

        public SingleItemStatus MotorStatus
        {
            get => _motorStatus;
            set => SetProperty(ref _motorStatus, value);
        }

        public SingleItemStatus SignalClippedStatus
        {
            get => _signalClippedStatus;
            set => SetProperty(ref _signalClippedStatus, value);
        }

        public SingleItemStatus EepromStatus
        {
            get => _eepromStatus;
            set => SetProperty(ref _eepromStatus, value);
        }

        public SingleItemStatus SignalGainStatus
        {
            get => _signalGainStatus;
            set => SetProperty(ref _signalGainStatus, value);
        }

        public SingleItemStatus ExtSensorStatus
        {
            get => _extSensorStatus;
            set => SetProperty(ref _extSensorStatus, value);
        }

        public SingleItemStatus IrCellStatus
        {
            get => _irCellStatus;
            set => SetProperty(ref _irCellStatus, value);
        }

        public SingleItemStatus LampStatus
        {
            get => _lampStatus;
            set => SetProperty(ref _lampStatus, value);
        }

        #endregion

        #region Private Methods

                /// <summary>
                /// Copies one reading into the existing status objects field by field. Several
                /// error flags are combined with OR, so either hardware fault or threshold fault
                /// marks the item.
                /// </summary>
                private void SetSingleStatusItems()
                {
                    Vdc24Status.CurrentValue = Reading.Vdc24;
                    Vdc24Status.IsError = Reading.Is24VdcErr;

                    Vdc5Status.CurrentValue = Reading.Vdc5;
                    Vdc5Status.IsError = Reading.Is5VdcErr;

                    SensorTempStatus.CurrentValue = Reading.PcbTemp;
                    SensorTempStatus.IsError = Reading.IsPcbHighTemperature || Reading.IsPcbTempHwErr;

                    IrCellTempStatus.CurrentValue = Reading.DetectorCellTemp;
                    IrCellTempStatus.IsError = Reading.IsDetectorCellHighTemperature;

                    HumidityStatus.CurrentValue = Reading.Humidity;
                    HumidityStatus.IsError = Reading.IsHighHumidity || Reading.IsHumidityHwErr;

                    CoolerCurrentStatus.CurrentValue = Reading.CoolerCurrent;
                    CoolerCurrentStatus.IsError = Reading.IsDetectorCellCoolerErr;

                    // Cooler current, setpoint and voltage all share the single
                    // IsDetectorCellCoolerErr flag, so one cooler fault marks all three.
                    CoolerSetpointStatus.CurrentValue = Reading.CoolerSetpoint;
                    CoolerSetpointStatus.IsError = Reading.IsDetectorCellCoolerErr;

                    CoolerVoltageStatus.CurrentValue = Reading.CoolerVoltage;
                    CoolerVoltageStatus.IsError = Reading.IsDetectorCellCoolerErr;

                    MotorStatus.CurrentValue = Reading.MotorRpm;
                    MotorStatus.IsError = Reading.IsMotorErr || Reading.IsMotorControllerFlag;

                    // Items given only IsError here keep their initial 0.0 as CurrentValue: signal
                    // clipped, microcontroller, photoeye, EEPROM, IR cell and lamp.
                    SignalClippedStatus.IsError = Reading.SignalClippedErr;

                    MicrocontrollerStatus.IsError = Reading.IsBrownout;

                    PhotoeyeStatus.IsError = Reading.IsPhotoeyeErr;

                    // This assignment runs ValueChangedCmd whenever the percentage differs from
                    // the previous one. The Equals check in the constructor then stops it from
                    // publishing.
                    SignalGainStatus.CurrentValue = Reading.SensorGainPercent;
                    SignalGainStatus.IsError = Reading.IsGainErr || Reading.IsInputGainErr;

                    ExtSensorStatus.CurrentValue = Reading.ProductTemp;
                    ExtSensorStatus.IsError = Reading.IsExternalSensorErr;
                    // A missing external sensor disables its item rather than flagging it as an
                    // error.
                    ExtSensorStatus.IsEnabled = !Reading.IsExternalSensorNotPresent;

                    EepromStatus.IsError = Reading.IsEepromErr;

                    IrCellStatus.IsError = Reading.IsDetectorCellErr;

                    LampStatus.IsError = Reading.IsLampFailure;
                }
        #endregion
    }

    /// <summary>
    /// Bindable status cell. CurrentValue is typed object, so it can hold doubles or other reading
    /// types.
    /// </summary>
    public class SingleItemStatus : BindableBase
    {
        #region Private Fields

        private bool _isError;
        private object _currentValue;
        private bool _isEnabled = true;
        #endregion

        #region Public Properties

        public bool IsError
        {
            get { return _isError; }
            set { SetProperty(ref _isError, value); }
        }

        public object CurrentValue
        {
            get => _currentValue;
            // The callback runs only when SetProperty finds the new value unequal to the old one.
            // Boxed doubles compare by value, so 50.0 replacing 50.0 does not execute the command.
            set => SetProperty(ref _currentValue, value, 
                () => ValueChangedCmd.Execute(value));
        }

        /// <summary>
        /// Starts true; only ExtSensorStatus has it set from readings.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// Defaults to a no-op so CurrentValue can call Execute without a null check.
        /// StaticHealthViewModel replaces it only on SignalGainStatus.
        /// </summary>
        public DelegateCommand<object> ValueChangedCmd { get; set; } =  new DelegateCommand<object>(x =>
        {
            // Do nothing.
        });

        #endregion
    }
}
