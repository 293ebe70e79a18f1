/*
 * Drives a panel that shows the latest reading and, when a temperature sensor is reported, its
 * temperature. It subscribes to NewRecentDataEvent and copies each payload into bindable
 * properties, switching the temperature's visibility on every message. Three commands take menu
 * parameters. Two of them save a display format to user settings and apply it. The third only
 * saves whether the unit is Fahrenheit and changes no property here. Font size changes are saved
 * as well, and Destroy releases the subscription.
 */
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using BelteTix.WpfUserControls.Properties;
using BelteTix.WpfUserControls.PubSubEvents;
using Prism.Commands;

namespace BelteTix.WpfUserControls.ViewModels
{
    public class LastValueViewModel : BindableBase, IDestructible
    {
        private readonly SubscriptionToken _token;
        private double _lastData;
        private double _lastTempDataC;
        private string _lastDataContentStringFormat;
        private string _tempDataContentStringFormat;
        /// <summary>
        /// Stays hidden until a message reports a temperature sensor.
        /// </summary>
        private Visibility _tempValueVisibility = Visibility.Collapsed;
        /// <summary>
        /// Uses the same DefaultFontSize setting key that ConstituentValueViewModel reads and
        /// writes.
        /// </summary>
        private double _defaultFontSize = Settings.Default.DefaultFontSize; 
        
        /// <summary>
        /// The static constructor runs once, so every instance shares this unit list.
        /// </summary>
        static LastValueViewModel()
        { 
            TempUnits = new ObservableCollection<string>() { "Celsius", "Fahrenheit"};
        }

        public LastValueViewModel(IEventAggregator eventAggregator)
        {
            // With a null aggregator no subscription is made, the token stays null, and the values
            // never update.
            _token = eventAggregator?.GetEvent<NewRecentDataEvent>()
                .Subscribe(UpdateViewModel);

            // Each instance gets its own copy of the shared option list.
            FormatOptions = new ObservableCollection<ContentFormatOption>(ContentFormatOption.FormatOptions);
            // Starts from the saved formats (default "N1"), so a restarted panel shows the last
            // choices.
            LastDataContentStringFormat = Settings.Default.LastDataContentStringFormat;
            TempDataContentStringFormat = Settings.Default.TemperatureContentStringFormat;

            ChangeLastValueFormatCmd = new DelegateCommand<Object>(UpdateLastValueFormat); 
            ChangeTemperatureValueFormatCmd = new DelegateCommand<Object>(UpdateTemperatureValueFormat);
            ChangeTemperatureUnitCmd = new DelegateCommand<Object>(UpdateTempUnits); 
        }

        public DelegateCommand<Object> ChangeLastValueFormatCmd { get; private set; }
        public DelegateCommand<Object> ChangeTemperatureValueFormatCmd { get; private set; }
        public DelegateCommand<Object> ChangeTemperatureUnitCmd { get; private set; }
        public double DefaultFontSize
        {
            get { return _defaultFontSize; }
            set
            {
                SetProperty(ref _defaultFontSize, value, () =>
                {
                    Settings.Default.DefaultFontSize = value;
                    Settings.Default.Save();
                });
            }
        }

        public double LastData
        {
            get { return _lastData; }
            set { SetProperty(ref _lastData, value); }
        }

        public string LastDataContentStringFormat
        {
            get { return _lastDataContentStringFormat; }
            set { SetProperty(ref _lastDataContentStringFormat, value); }
        }

        public string TempDataContentStringFormat
        {
            get { return _tempDataContentStringFormat; }
            set { SetProperty(ref _tempDataContentStringFormat, value); }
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

        public static ObservableCollection<string> TempUnits { get; set; } 
        public ObservableCollection<ContentFormatOption> FormatOptions { get; set; } 

        /// <summary>
        /// Saves the setting before it updates the property. Because ConstituentValueViewModel also
        /// reads this setting at construction, a choice such as N2 becomes its starting format too.
        /// </summary>
        private void UpdateLastValueFormat(Object s)
        {
            var format = s.ToString();
            Settings.Default.LastDataContentStringFormat = format;
            Settings.Default.Save();
            LastDataContentStringFormat = format;
        }

        /// <summary>
        /// Writes the same TemperatureContentStringFormat key that TemperatureValueViewModel loads
        /// at construction.
        /// </summary>
        private void UpdateTemperatureValueFormat(Object s)
        {
            var format = s.ToString();
            Settings.Default.TemperatureContentStringFormat = format;
            Settings.Default.Save();
            TempDataContentStringFormat = format;
        }

        /// <summary>
        /// Any parameter other than Fahrenheit, in any letter case, stores false. Only the setting
        /// changes, and LastTempDataC keeps the value it received.
        /// </summary>
        private void UpdateTempUnits(Object s)
        {
            var unit = s.ToString();

            Settings.Default.IsUnitF = unit.Equals("Fahrenheit", StringComparison.OrdinalIgnoreCase);
            Settings.Default.Save();
        }

        /// <summary>
        /// The temperature is copied even when no sensor is present; in that case it is only
        /// hidden.
        /// </summary>
        private void UpdateViewModel(RecentDataModel data)
        {
            LastData = data.RecentData;
            TempValueVisibility = data.IsTempSensorPresent ? Visibility.Visible : Visibility.Collapsed;
            LastTempDataC = data.TempValue;
        }

        public void Destroy()
        {
            _token?.Dispose();
        }
    }
}
