/*
 * Drives one analog output channel to its low and high calibration setpoints and reports the
 * measured values back. OnOpening takes the channel number and the event aggregator from the
 * flyout parameters. SetOutputChCmd publishes the chosen setpoint for that channel.
 * AcceptCalibrationCmd publishes the setpoints from settings together with the entered actual
 * values, then closes the flyout.
 */
using System;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Properties;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class CalibrateAoChannelViewModel : FlyoutBase, IRegionMemberLifetime
    {
        /// <summary>
        /// These are the keys under which the opener passes the channel number and the
        /// IEventAggregator in FlyoutParameters.
        /// </summary>
        public const string ChannelNoPara = "ChannelNo";
        public const string EventAggregatorPara = "EventAggregator";
        private IEventAggregator _eventAggregator;
        private string _titleText;
        private int _chNo ;
        private double _lowValueActual;
        private double _highValueActual ;
        private double _lowValueSetpoint;
        private double _highValueSetpoint ;

        public CalibrateAoChannelViewModel()
        {
            SetOutputChCmd = new DelegateCommand<object>(SetChannelOutput);
            AcceptCalibrationCmd = new DelegateCommand(() =>
            {
                var msg = new CalibrationResults
                {
                    ChannelNo = _chNo,
                    HighSetpoint = Settings.Default.AoSetpointHigh,
                    LowSetpoint = Settings.Default.AoSetpointLow,
                    HighActual = HighValueActual,
                    LowActual = LowValueActual
                };
                _eventAggregator.GetEvent<UpdateAoCalibrationEvent>().Publish(msg);
                Close();
            });
            // The actual values start equal to the setpoints, so accepting without editing reports
            // a channel whose output matches its setpoints.
            _lowValueActual = Settings.Default.AoSetpointLow;
            _highValueActual = Settings.Default.AoSetpointHigh;
            LowValueSetpoint = Settings.Default.AoSetpointLow;
            HighValueSetpoint = Settings.Default.AoSetpointHigh;
        }

        /// <summary>
        /// False lets the region remove this view model when it is deactivated.
        /// </summary>
        public bool KeepAlive => false;
        public DelegateCommand<object> SetOutputChCmd { get; set; }
        public DelegateCommand AcceptCalibrationCmd { get; set; }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText , value, nameof(TitleText));
        }
        
        public double LowValueSetpoint
        {
            get => _lowValueSetpoint;
            set => SetProperty(ref _lowValueSetpoint, value, nameof(LowValueSetpoint));
        }
        
        public double HighValueSetpoint
        {
            get => _highValueSetpoint;
            set => SetProperty(ref _highValueSetpoint, value, nameof(HighValueSetpoint));
        }
        
        public double LowValueActual
        {
            get => _lowValueActual;
            set => SetProperty(ref _lowValueActual, value, nameof(LowValueActual));
        }
        
        public double HighValueActual
        {
            get => _highValueActual;
            set => SetProperty(ref _highValueActual, value, nameof(HighValueActual));
        }
        
        private void SetChannelOutput(object highLowTest)
        {
            // Only the exact text "Low" selects the low setpoint. Any other parameter, such as
            // "High", selects the high one, and a null parameter throws from ToString.
            var outputValue = string.CompareOrdinal("Low", highLowTest.ToString()) == 0
                ? Settings.Default.AoSetpointLow
                : Settings.Default.AoSetpointHigh;
            // Before OnOpening has set the aggregator, the ?. makes this publish nothing.
            _eventAggregator?.GetEvent<ChangeAoCalValueEvent>().Publish(new AoOutputArgs(){AoChannelNo = (byte)_chNo, AoValue = outputValue }) ;
        }

        protected override void OnOpening(FlyoutParameters flyoutParameters)
        {
            Position = FlyoutPosition.Right;
            IsModal = true;
            IsPinned = true;
            // Convert.ToInt32 accepts the channel as a boxed number or as numeric text; a value of
            // 2 gives the header "Calibrate Channel 2".
            _chNo = Convert.ToInt32(flyoutParameters[ChannelNoPara]);
            Header = $"Calibrate Channel {_chNo }";
            TitleText = Header;
            _eventAggregator = (IEventAggregator) flyoutParameters[EventAggregatorPara];
            // The accept command is built again here, after the aggregator is known. Its publish
            // is skipped when no aggregator was passed, while Close still runs.
            AcceptCalibrationCmd = new DelegateCommand(() =>
            {
                var msg = new CalibrationResults
                {
                    ChannelNo = _chNo,
                    HighSetpoint = Settings.Default.AoSetpointHigh,
                    LowSetpoint = Settings.Default.AoSetpointLow,
                    HighActual = HighValueActual,
                    LowActual = LowValueActual
                };
                _eventAggregator?.GetEvent<UpdateAoCalibrationEvent>().Publish(msg);
                Close();
            });

            base.OnOpening(flyoutParameters);
        }
    }
}
