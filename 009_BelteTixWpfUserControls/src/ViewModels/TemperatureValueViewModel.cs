/*
 * Drives a display that shows only the temperature. It subscribes to NewRecentDataEvent, shows the
 * value only when the payload reports a sensor, and stores the value as received. Its format and
 * font size come from the temperature settings TemperatureContentStringFormat and
 * DefaultTempFontSize, and its commands save new choices back to them. The unit command only
 * stores IsUnitF and leaves the displayed value as it is. Destroy releases the subscription.
 */
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Windows;
using System.Collections.ObjectModel;

using BelteTix.WpfUserControls.Properties;
using BelteTix.WpfUserControls.PubSubEvents;
using Prism.Commands;

namespace BelteTix.WpfUserControls.ViewModels
{
    public class TemperatureValueViewModel : BindableBase
    {
        private readonly SubscriptionToken _token;
        private double _lastTempDataC;
        private string _dataContentStringFormat;
        private Visibility _tempValueVisibility = Visibility.Collapsed;
        /// <summary>
        /// Uses the temperature font size setting (default 30), which is separate from the font
        /// size of the reading.
        /// </summary>
        private double _defaultFontSize = Settings.Default.DefaultTempFontSize;
        
        public TemperatureValueViewModel(IEventAggregator eventAggregator)
        {
            // With a null aggregator the token stays null and the display never updates.
            _token = eventAggregator?.GetEvent<NewRecentDataEvent>().Subscribe(UpdateViewModel);

            FormatOptions = new ObservableCollection<ContentFormatOption>(ContentFormatOption.FormatOptions);
            // Each instance builds its own unit list.
            TempUnits = new ObservableCollection<string>() { "Celsius", "Fahrenheit"};

            // Loads the saved format, whose default is N1. LastValueViewModel's temperature format
            // command writes the same key.
            DataContentStringFormat = Settings.Default.TemperatureContentStringFormat; 

            ChangeFormatCmd = new DelegateCommand<Object>(UpdateTemperatureValueFormat);
            ChangeUnitCmd = new DelegateCommand<Object>(UpdateTempUnits); 
        }
        
        public DelegateCommand<Object> ChangeFormatCmd { get; private set; }
        public DelegateCommand<Object> ChangeUnitCmd { get; private set; }
        public double DefaultFontSize
        {
            get { return _defaultFontSize; }
            set
            {
                // The callback runs only when the value changes, and it then saves
                // DefaultTempFontSize.
                SetProperty(ref _defaultFontSize, value, () =>
                {
                    Settings.Default.DefaultTempFontSize = value;
                    Settings.Default.Save();
                });
            }
        }

        public string DataContentStringFormat
        {
            get { return _dataContentStringFormat; }
            set { SetProperty(ref _dataContentStringFormat, value); }
        }

        public double LastTempDataC
        {
            get { return _lastTempDataC; }
            set { SetProperty(ref _lastTempDataC, value); }
        }

        public Visibility TempValueVisibility
        {
            get
            {
                return _tempValueVisibility;
            }
            set
            {
                SetProperty(ref _tempValueVisibility, value);
            }
        }

        public ObservableCollection<string> TempUnits { get; set; } 
        public ObservableCollection<ContentFormatOption> FormatOptions { get; set; } 

        /// <summary>
        /// Saves the format before updating the bound property. A null parameter throws at
        /// ToString.
        /// </summary>
        private void UpdateTemperatureValueFormat(Object s)
        {
            var format = s.ToString();
            Settings.Default.TemperatureContentStringFormat = format;
            Settings.Default.Save();
            DataContentStringFormat = format;
        }
        /// <summary>
        /// Stores true only for Fahrenheit, in any letter case. LastTempDataC keeps the value it
        /// received.
        /// </summary>
        private void UpdateTempUnits(Object s)
        {
            var unit = s.ToString();

            Settings.Default.IsUnitF = unit.Equals("Fahrenheit", StringComparison.OrdinalIgnoreCase);
            Settings.Default.Save();
        }
        /// <summary>
        /// The value is copied even when no sensor is present; only its visibility changes.
        /// </summary>
        private void UpdateViewModel(RecentDataModel data)
        {
            TempValueVisibility = data.IsTempSensorPresent ? Visibility.Visible : Visibility.Collapsed;
            LastTempDataC = data.TempValue;
        }

        /// <summary>
        /// Disposing the token ends the NewRecentDataEvent subscription.
        /// </summary>
        public void Destroy()
        {
            _token?.Dispose();
        }
    }
}
