/*
 * Holds the shared state of a 100-column product histogram chart as bindable properties: a
 * LiveCharts column series backed by 100 observable values, axis labels, alarm marker visibilities
 * and setpoint bin positions. It subscribes to tally and new-product events and routes them to two
 * abstract methods that derived classes implement. Product events arrive on the UI thread, while
 * tally events arrive on whatever thread publishes them. Derived classes write counts into the
 * existing ChartValues slots rather than replacing the series. Destroy releases both
 * subscriptions.
 */
using System;
using System.Windows;
using System.Windows.Media;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// KeepAlive returns false, so the Prism region does not keep this view alive once it is
    /// deactivated.
    /// </summary>
    public abstract class OptimizeProductHistogramViewModelBase : BindableBase, IDestructible, IRegionMemberLifetime
    {
        /// <summary>
        /// Created once in the constructor and added to SeriesCollection; derived classes set its
        /// title and use its Dispatcher to reach the UI thread.
        /// </summary>
        protected readonly ColumnSeries ColSeriesSensor;
        /// <summary>
        /// Sized to 100 slots, one per histogram bin; the constructor fills them with real values
        /// before the series is bound.
        /// </summary>
        protected readonly ChartValues<ObservableValue> ChartValues = new ChartValues<ObservableValue>(new ObservableValue[100]);
        /// <summary>
        /// The product currently running, replaced on each product event.
        /// </summary>
        protected ProductData ProductData;
        /// <summary>
        /// Deep copy that derived classes keep as the reference range for rebinning.
        /// </summary>
        protected ProductData OrigProduct;

        private readonly SubscriptionToken _tallyToken;
        private readonly SubscriptionToken _newProductToken;
        private Visibility _highHighVisibility;
        private Visibility _highVisibility;
        private Visibility _lowLowVisibility;
        private Visibility _lowVisibility;
        private double _highHighSetpointBin;
        private double _highSetpointBin;
        private double _lowLowSetpointBin;
        private double _lowSetpointBin;
        private string[] _xaxisLabels;
        private string _yaxisLabel = "Y-axis label";
        private string _xaxisLabel = "X-axis label";
        private SeriesCollection _seriesCollection = new SeriesCollection();
        private string _productName = "Histogram";

        /// <summary>
        /// Read once from application settings when the view model is created.
        /// </summary>
        public bool DisableAnimations { get; set; } = Core.Properties.Settings.Default.DisableAnimations;
        protected OptimizeProductHistogramViewModelBase(IEventAggregator eventAggregator)
        {
            // No thread option is given, so tally handlers run on the publisher's thread. With a
            // null aggregator both tokens stay null and no events arrive.
            _tallyToken = eventAggregator?.GetEvent<NewTallyDataEvent>().Subscribe(UpdateSensorChart);
            _newProductToken =
                eventAggregator?.GetEvent<NewProductRunningEvent>().Subscribe(InitializeModel, ThreadOption.UIThread);

            //// Sensor chart
            for (var i = 0; i < ChartValues.Count; i++)
            {
                // Each slot needs an instance because derived classes set Value on the existing
                // slots.
                ChartValues[i] = new ObservableValue();
            }

            // A new brush is built from the colour because the shared Brushes.LightBlue instance
            // is frozen and its Opacity cannot be set.
            var brush = new SolidColorBrush(Brushes.LightBlue.Color) { Opacity = 0.7 };
            ColSeriesSensor = new ColumnSeries
            {
                Fill = brush,
                Values = ChartValues,
                ColumnPadding = 1,
                MaxColumnWidth = double.PositiveInfinity,
            };

            SeriesCollection.Add(ColSeriesSensor);
        }

        /// <inheritdoc />
        public bool KeepAlive => false;

        /// <summary>
        /// Y-axis label.
        /// </summary>
        public string YaxisLabel
        {
            get => _yaxisLabel;
            set => SetProperty(ref _yaxisLabel, value);
        }

        /// <summary>
        /// X-axis label.
        /// </summary>
        public string XaxisLabel
        {
            get => _xaxisLabel;
            set => SetProperty(ref _xaxisLabel, value);
        }

        /// <summary>
        /// Series collection displayed on the chart.
        /// </summary>
        public SeriesCollection SeriesCollection
        {
            get => _seriesCollection;
            set => SetProperty(ref _seriesCollection, value);
        }

        /// <summary>
        /// Product name.
        /// </summary>
        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }

        /// <summary>
        /// High high alarm visibility toggle.
        /// </summary>
        public Visibility HighHighVisibility
        {
            get => _highHighVisibility;
            set => SetProperty(ref _highHighVisibility, value);
        }

        /// <summary>
        /// High alarm visibility toggle.
        /// </summary>
        public Visibility HighVisibility
        {
            get => _highVisibility;
            set => SetProperty(ref _highVisibility, value);
        }

        /// <summary>
        /// Low low alarm visibility toggle.
        /// </summary>
        public Visibility LowLowVisibility
        {
            get => _lowLowVisibility;
            set => SetProperty(ref _lowLowVisibility, value);
        }

        /// <summary>
        /// Low alarm visibility toggle.
        /// </summary>
        public Visibility LowVisibility
        {
            get => _lowVisibility;
            set => SetProperty(ref _lowVisibility, value);
        }

        /// <summary>
        /// High high setpoint value in bins.
        /// </summary>
        public double HighHighSetpointBin
        {
            // Fractional bin position of the marker, or NaN when no marker can be placed.
            get => _highHighSetpointBin;
            set => SetProperty(ref _highHighSetpointBin, value);
        }

        /// <summary>
        /// High setpoint value in bins.
        /// </summary>
        public double HighSetpointBin
        {
            get => _highSetpointBin;
            set => SetProperty(ref _highSetpointBin, value);
        }

        /// <summary>
        /// Low setpoint value in bins.
        /// </summary>
        public double LowSetpointBin
        {
            get => _lowSetpointBin;
            set => SetProperty(ref _lowSetpointBin, value);
        }

        /// <summary>
        /// Low low setpoint value in bins.
        /// </summary>
        public double LowLowSetpointBin
        {
            get => _lowLowSetpointBin;
            set => SetProperty(ref _lowLowSetpointBin, value);
        }

        /// <summary>
        /// X-axis labels.
        /// </summary>
        public string[] XaxisLabels
        {
            get => _xaxisLabels;
            set => SetProperty(ref _xaxisLabels, value);
        }

        /// <summary>
        /// Y-axis value formatter.
        /// </summary>
        public Func<double, string> YaxisFormatter { get; set; }

        /// <summary>
        /// Called for each tally event, possibly off the UI thread, so an implementation that
        /// touches ChartValues needs the chart's dispatcher, as the derived histogram uses it.
        /// </summary>
        protected abstract void UpdateSensorChart(TallyData tallyData);

        /// <summary>
        /// Called on the UI thread for each new-product event, including the ones that calibration
        /// entries publish when they are edited.
        /// </summary>
        protected abstract void InitializeModel(ProductChangedPayload payload);

        /// <inheritdoc />
        public void Destroy()
        {
            // Disposing the tokens unsubscribes both handlers, so a destroyed view model no longer
            // receives events.
            _tallyToken?.Dispose();
            _newProductToken?.Dispose();
        }
    }
}
