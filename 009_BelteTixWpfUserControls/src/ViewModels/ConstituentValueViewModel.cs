/*
 * Shows the latest reading, and the minimum, maximum, mean and standard deviation, in a WPF panel
 * fed by Prism events. The constructor subscribes to NewRecentDataEvent for the reading.
 * Initialize must then be called to choose the source of the statistics: raw SPC arrays summarized
 * by MathNet DescriptiveStatistics, or values that a HistogramEntity already holds. The reading
 * format is loaded from and saved to user settings, and each change to it makes the statistics
 * format one decimal place wider. Destroy releases the subscriptions.
 */
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Commands;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using MathNet.Numerics.Statistics;

using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.Properties;
using BelteTix.WpfUserControls.PubSubEvents;

namespace BelteTix.WpfUserControls.ViewModels
{
    public class ConstituentValueViewModel : BindableBase, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _token;

        private SubscriptionToken _tokenStats;
        private double _lastData;
        private double _mean;
        private double _stdDev;
        private double _min;
        private double _max;
        /// <summary>
        /// Starts from the saved user setting, whose default is 30.
        /// </summary>
        private double _defaultFontSize = Settings.Default.DefaultFontSize;
        /// <summary>
        /// These are only initial values. The constructor replaces the reading format with the
        /// saved one, and the statistics format follows it with one extra decimal place.
        /// </summary>
        private string _lastDataContentStringFormat = "N2";
        private string _statsContentStringFormat = "N3";

        #region Constructor

        public ConstituentValueViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? 
                throw new ArgumentNullException(nameof(eventAggregator));

            // The default Prism subscription holds a weak reference to the handler and runs it on
            // the publisher's thread. Destroy disposes the returned token.
            _token = _eventAggregator?.GetEvent<NewRecentDataEvent>()
                .Subscribe(UpdateViewModel);

            FormatOptions = new ObservableCollection<ContentFormatOption>(ContentFormatOption.FormatOptions);
            // Assigning through the property runs UpdateStatsFormat, so the default saved format
            // N1 gives a statistics format of N2. If the saved value is N2, which equals the
            // field's initial value, SetProperty sees no change and skips the callback, and the
            // initial N3 already matches.
            LastDataContentStringFormat = Settings.Default.LastDataContentStringFormat;

            ChangeLastValueFormatCmd = new DelegateCommand<Object>(UpdateValueFormat);
        }

        /// <summary>
        /// Call this after construction to choose the statistics source. Until then, Mean, StdDev,
        /// Min and Max stay 0.
        /// </summary>
        public void Initialize(CalcStatsMethod calcMethod)
        {
            switch (calcMethod)
            {
                case CalcStatsMethod.SpcData:
                    _tokenStats = _eventAggregator?.GetEvent<RefreshSpcStatsEvent>()
                        .Subscribe(UpdateSpcStatistics);
                    break;
                case CalcStatsMethod.HistogramData:
                    _tokenStats = _eventAggregator?.GetEvent<RefreshHistogramEvent>()
                        .Subscribe(UpdateHistogramStats);
                    break;
            }
        }

        #endregion Constructor

        public DelegateCommand<Object> ChangeLastValueFormatCmd { get; private set; }
        public double Mean
        {
            get { return _mean; }
            set { SetProperty(ref _mean, value); }
        }

        public double StdDev
        {
            get { return _stdDev; }
            set { SetProperty(ref _stdDev, value); }
        }

        public double Min
        {
            get { return _min; }
            set { SetProperty(ref _min, value); }
        }

        public double Max
        {
            get { return _max; }
            set { SetProperty(ref _max, value); }
        }

        public double DefaultFontSize
        {
            get { return _defaultFontSize; }
            set
            {
                // SetProperty runs the callback only when the value changes, so setting the same
                // size does not save the settings again.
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
            set { SetProperty(ref _lastDataContentStringFormat, value, UpdateStatsFormat); }
        }

        public string StatsContentStringFormat
        {
            get { return _statsContentStringFormat; }
            set { SetProperty(ref _statsContentStringFormat, value); }
        }

        /// <summary>
        /// Because this property is static, each new instance replaces the collection that every
        /// instance exposes.
        /// </summary>
        public static ObservableCollection<ContentFormatOption> FormatOptions { get; set; }

        #region Helper Functions

        /// <summary>
        /// Handles the format menu command. The parameter's string form, for example N3, is saved
        /// to settings first. The property assignment then recomputes the statistics format. A null
        /// parameter throws at ToString.
        /// </summary>
        private void UpdateValueFormat(Object s)
        {
            var format = s.ToString();
            Settings.Default.LastDataContentStringFormat = format;
            Settings.Default.Save();
            LastDataContentStringFormat = format;
        }

        private void UpdateStatsFormat()
        {
            // Expects formats of the form N followed by digits. For example, N3 gives 3 + 1 = 4,
            // so the statistics format becomes N4. A format such as F2, or a bare N, makes
            // Convert.ToInt32 throw a FormatException.
            var numDecimalPlaces = Convert.ToInt32(LastDataContentStringFormat.TrimStart('N')) + 1;
            StatsContentStringFormat = $"N{numDecimalPlaces}";
        }

        //Begin section for event processing
        private void UpdateViewModel(RecentDataModel data)
        {
            LastData = data.RecentData;
        }

        private void UpdateSpcStatistics(SpcStatsArgs spcChartValues)
        {
            // This path computes all four values from the raw data itself. The histogram path
            // below copies the values that the entity already holds.
            var dStat = new DescriptiveStatistics(spcChartValues.Data);
            Max = dStat.Maximum;
            Min = dStat.Minimum;
            Mean = dStat.Mean;
            StdDev = dStat.StandardDeviation;
        }

        private void UpdateHistogramStats(HistogramArgs args)
        {
            Max = args.HistogramEntity.Max;
            Min = args.HistogramEntity.Min;
            Mean = args.HistogramEntity.Mean;
            StdDev = args.HistogramEntity.StdDev;
        }

        //End section for event processing
        #endregion Helper Functions

        public void Destroy()
        {
            // _tokenStats stays null if Initialize was never called, which is why both disposals
            // use ?.
            _token?.Dispose();
            _tokenStats?.Dispose();
        }

        /// <summary>
        /// Selects which event Initialize subscribes to for statistics.
        /// </summary>
        public enum CalcStatsMethod
        {
            SpcData,
            HistogramData
        }
    }
}
