/*
 * Turns each SensorReading published on NewSensorReadingsEvent into volts for a chart and eight PE
 * readouts. Reading's setter rebuilds the single line series from the sample stream and then
 * recomputes Pe1Volts through Pe8Volts, both with one volts-per-count factor. Chart work is moved
 * onto the series' dispatcher, while the PE properties are set on the publishing thread.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Views;
using LiveCharts;
using LiveCharts.Wpf;
using NLog;
using Prism.Events;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class StaticSignalsViewModel : BindableBase
    {
        private const double MinVoltage = 0;
        private const double MaxVoltage = 5.12;

        private readonly double _voltPerCount;

        public StaticSignalsViewModel(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            // 5.12 / 65535 is about 0.0000781 V per count, so a raw count of 65535 gives 5.12 V
            // and 32768 gives about 2.56 V.
            _voltPerCount = MaxVoltage / 65535.0;

            SeriesCollection = new SeriesCollection();
            // This empty series is created on the constructing thread, whose dispatcher
            // UpdateSeries later checks, so the constructor must run on the UI thread.
            _lineSeries = new LineSeries
            {
                Title = "Signal",
                Values = new ChartValues<double>()
            };
            SeriesCollection.Add(_lineSeries);

            // Axis labels get two decimals, e.g. 2.56004 shows as 2.56.
            YaxisFormatter = x => x.ToString("N2");

            // Prism's default Subscribe delivers on the publisher's thread, so Reading's setter
            // and everything it calls start on whatever thread published the reading.
            eventAggregator.GetEvent<NewSensorReadingsEvent>().Subscribe(reading => { Reading = reading; });
        }

        private LineSeries _lineSeries;

        public SeriesCollection SeriesCollection { get; set; }
        private double _yaxisMin = double.NaN;
        private double _yaxisMax = double.NaN;

        public double YaxisMax
        {
            get => _yaxisMax;
            set => SetProperty(ref _yaxisMax, value);
        }

        public double YaxisMin
        {
            get => _yaxisMin;
            set => SetProperty(ref _yaxisMin, value);
        }

        public bool DisableAnimations { get; set; } = Core.Properties.Settings.Default.DisableAnimations;

        private bool _isManualScale = false;

        public bool IsManualScale
        {
            get => _isManualScale;
            set => SetProperty(ref _isManualScale, value, SetMinMaxValues);
        }

        private void SetMinMaxValues()
        {
            if (IsManualScale)
            {
                // Manual scale fixes the axis at 0 to 5 V, a little under the 5.12 V full scale of
                // the conversion, so samples above 5 V lie past the top limit.
                YaxisMax = 5;
                YaxisMin = MinVoltage;
            }
            else
            {
                // NaN puts the limits back to their initial values, which LiveCharts treats as
                // automatic scaling.
                YaxisMax = double.NaN;
                YaxisMin = double.NaN;
            }
        }

        public Func<double, string> YaxisFormatter { get; set; }



        private SensorReading _reading;

        public SensorReading Reading
        {
            get => _reading;
            set
            {
                SetProperty(ref _reading, value);

                // The field is assigned first so both updates read the new value; they run on
                // every set, even for the same object, and both dereference it, so they need a
                // non-null reading.
                UpdateSeries();
                UpdatePeValues();
            }
        }

        private void UpdateSeries()
        {
            // Only the series' own dispatcher thread may touch it; the replacement series is built
            // on that same thread, so the next call finds the same dispatcher.
            if (_lineSeries.Dispatcher != null && _lineSeries.Dispatcher.CheckAccess())
            {
                SeriesCollection.Clear();
                var valueList = Reading.SampleStream.Select(x => x * _voltPerCount);
                _lineSeries = new LineSeries
                {
                    Title = "Signal",
                    Values = new ChartValues<double>(valueList)
                };
                SeriesCollection.Add(_lineSeries);
            }
            else
            {
                // Invoke is synchronous: the publishing thread waits until the chart is rebuilt,
                // and only then goes on to UpdatePeValues.
                _lineSeries.Dispatcher?.Invoke(UpdateSeries);
            }
        }

        private void UpdatePeValues()
        {
            Pe1Volts = Reading.CellAtPe1 * _voltPerCount;
            Pe2Volts = Reading.CellAtPe2 * _voltPerCount;
            Pe3Volts = Reading.CellAtPe3 * _voltPerCount;
            Pe4Volts = Reading.CellAtPe4 * _voltPerCount;
            Pe5Volts = Reading.CellAtPe5 * _voltPerCount;
            Pe6Volts = Reading.CellAtPe6 * _voltPerCount;
            Pe7Volts = Reading.CellAtPe7 * _voltPerCount;
            Pe8Volts = Reading.CellAtPe8 * _voltPerCount;
        }

        public double Pe1Volts
        {
            get => _pe1Volts;
            set => SetProperty(ref _pe1Volts, value);
        }
        public double Pe2Volts
        {
            get => _pe2Volts;
            set => SetProperty(ref _pe2Volts, value);
        }
        public double Pe3Volts
        {
            get => _pe3Volts;
            set => SetProperty(ref _pe3Volts, value);
        }
        public double Pe4Volts
        {
            get => _pe4Volts;
            set => SetProperty(ref _pe4Volts, value);
        }
        public double Pe5Volts
        {
            get => _pe5Volts;
            set => SetProperty(ref _pe5Volts, value);
        }
        public double Pe6Volts
        {
            get => _pe6Volts;
            set => SetProperty(ref _pe6Volts, value);
        }
        public double Pe7Volts
        {
            get => _pe7Volts;
            set => SetProperty(ref _pe7Volts, value);
        }
        public double Pe8Volts
        {
            get => _pe8Volts;
            set => SetProperty(ref _pe8Volts, value);
        }

        private double _pe1Volts;
        private double _pe2Volts;
        private double _pe3Volts;
        private double _pe4Volts;
        private double _pe5Volts;
        private double _pe6Volts;
        private double _pe7Volts;
        private double _pe8Volts;
    }
}
