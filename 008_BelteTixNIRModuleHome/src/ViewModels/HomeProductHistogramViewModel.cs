/*
 * Keeps a LiveCharts column series with a fixed number of bins in step with histogram tallies and
 * with the product that is running. Product events set the axis titles, bin labels, alarm-marker
 * visibility and fractional setpoint bins, and record the product's scaling. Tally events may come
 * from any thread, so they are passed to the series' dispatcher and written into the shared bin
 * values in place. When the current product's scaled range has moved away from the range captured
 * at the last full reset, integer bins are remapped onto the new range before they are shown. A
 * product event must arrive before the first tally, because showing a tally reads both product
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.Core.Properties;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.PubSubEvents;
using LiveCharts;
using LiveCharts.Wpf;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class HomeProductHistogramViewModel : BindableBase,IDestructible
    {
        private readonly SubscriptionToken _tallyToken;
        private readonly SubscriptionToken _productToken;
        /// <summary>
        /// Sized to the bin count, but it starts with the null entries of an empty array, so the
        /// constructor fills every slot before the series uses it. Tallies later change each
        /// ObservableValue in place instead of replacing the collection.
        /// </summary>
        private readonly ChartValues<LiveCharts.Defaults.ObservableValue> _chartValues = new ChartValues<LiveCharts.Defaults.ObservableValue>(new LiveCharts.Defaults.ObservableValue[HistogramEntity.BinCount]);
        private readonly ColumnSeries _colSeriesSensor;
        private string _xaxisTitle = "X-axis label";
        private string _yaxisTitle = "Counts";
        private double _ymin = double.NaN;
        private double _ymax = double.NaN;
        /// <summary>
        /// The four setpoint-bin fields hold fractional bin positions, or NaN when the bin pitch is
        /// too small to use.
        /// </summary>
        private double _highHighSetpointBin;
        private double _highSetpointBin;
        private double _lowLowSetpointBin;
        private double _lowSetpointBin;
        /// <summary>
        /// Deep copy taken from the last payload that reset all fields; AdjustForScaling treats its
        /// scaled range as the range the incoming integer bins were tallied in.
        /// </summary>
        private ProductData _origProduct;
        private string[] _xaxisLabels;
        /// <summary>
        /// Product from the latest payload, whether it reset or not; its range decides the labels,
        /// the setpoint bins and the target range for remapping.
        /// </summary>
        private ProductData _productData;

        public HomeProductHistogramViewModel(IEventAggregator eventAggregator)
        {
            // With no aggregator, both tokens stay null, nothing is subscribed, and Destroy skips
            // them.
            _tallyToken = eventAggregator?.GetEvent<RefreshHistogramEvent>()
                .Subscribe(UpdateSensorChart);
            _productToken = eventAggregator?.GetEvent<NewProductRunningEvent>()
                .Subscribe(InitializeModel);
            
            // Replaces each null slot with a fresh ObservableValue so the series can be drawn
            // before the first tally.
            for (var i = 0; i < _chartValues.Count; i++)
            {
                _chartValues[i] = new LiveCharts.Defaults.ObservableValue();
            }

            _colSeriesSensor = new ColumnSeries
            {
                Fill = System.Windows.Media.Brushes.LightBlue,
                Values = _chartValues,
                ColumnPadding = 1,
                MaxColumnWidth = double.PositiveInfinity
            };
           
            // The _seriesCollection field initializer runs before this constructor body, so the
            // collection already exists here even though the field is declared further down.
            SeriesCollection.Add(_colSeriesSensor);
        }

        public double Ymin
        {
            get => _ymin;
            set => SetProperty(ref _ymin, value);
        }

        public double Ymax
        {
            get => _ymax;
            set => SetProperty(ref _ymax, value);
        }

        public string YaxisTitle
        {
            get => _yaxisTitle;
            set => SetProperty(ref _yaxisTitle, value);
        }

        public string XaxisTitle
        {
            get => _xaxisTitle;
            set => SetProperty(ref _xaxisTitle, value);
        }

        public SeriesCollection SeriesCollection
        {
            get => _seriesCollection;
            set => SetProperty(ref _seriesCollection, value);
        }

        public bool DisableAnimations { get; set; } = Settings.Default.DisableAnimations;
        private SeriesCollection _seriesCollection = new SeriesCollection();
        private string _productName = "Histogram";

        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }

        private Visibility _highHighVisibility = Visibility.Collapsed;
        public Visibility HighHighVisibility
        {
            get => _highHighVisibility;
            set => SetProperty(ref _highHighVisibility, value);
        }

        private Visibility _highVisibility = Visibility.Collapsed;
        public Visibility HighVisibility
        {
            get => _highVisibility;
            set => SetProperty(ref _highVisibility, value);
        }

        private Visibility _lowLowVisibility = Visibility.Collapsed;
        public Visibility LowLowVisibility
        {
            get => _lowLowVisibility;
            set => SetProperty(ref _lowLowVisibility, value);
        }

        private Visibility _lowVisibility = Visibility.Collapsed;
        public Visibility LowVisibility
        {
            get => _lowVisibility;
            set => SetProperty(ref _lowVisibility, value);
        }

        public double HighHighSetpointBin
        {
            get => _highHighSetpointBin;
            set => SetProperty(ref _highHighSetpointBin, value);
        }

        public double HighSetpointBin
        {
            get => _highSetpointBin;
            set => SetProperty(ref _highSetpointBin, value);
        }

        public double LowSetpointBin
        {
            get => _lowSetpointBin;
            set => SetProperty(ref _lowSetpointBin, value);
        }

        public double LowLowSetpointBin
        {
            get => _lowLowSetpointBin;
            set => SetProperty(ref _lowLowSetpointBin, value);
        }
        

        public string[] XaxisLabels
        {
            get => _xaxisLabels;
            set => SetProperty(ref _xaxisLabels, value);
        }

        public Func<double,string> YaxisFormatter { get; set; }


        /// <summary>
        /// May be called on the publisher's thread. Off the series' dispatcher thread, it calls
        /// itself again through a blocking Invoke, which then passes the access check and updates
        /// the view. A series with no dispatcher drops the tally.
        /// </summary>
        private void UpdateSensorChart(HistogramArgs args)
        {
            if (_colSeriesSensor == null) return;
            if (_colSeriesSensor.Dispatcher == null) return;
            if (_colSeriesSensor.Dispatcher.CheckAccess())
            {
                UpdateHistView(args);
                return;
            }
            _colSeriesSensor.Dispatcher.Invoke(() => UpdateSensorChart(args));
        }
        
        private void UpdateHistView(HistogramArgs args)
        {

            // A difference of 0.01 or less at either end of the range counts as no change, so the
            // bins are shown as tallied.
            bool minDiff = Math.Abs(_origProduct.MinScaledValue - _productData.MinScaledValue) > 0.01;
            bool maxDiff = Math.Abs(_origProduct.MaxScaledValue - _productData.MaxScaledValue) > 0.01;
            // Scan-frame tallies come as values (BinData null) and are shown as they come, as the
            // run report's histogram shows them.
            double[] values = args.HistogramEntity.ValueData ?? ((minDiff || maxDiff) ? AdjustForScaling(args.HistogramEntity.BinData) : args.HistogramEntity.BinData)
                .Select(Convert.ToDouble).ToArray();
            
            // Copies no more than the shorter length. Extra incoming values are ignored, and when
            // fewer values arrive the remaining bins keep what they showed before.
            int min = Math.Min(_chartValues.Count, values.Length);
            for (int i = 0; i < min; i++)
            {
                _chartValues[i].Value = values[i];
            }
        }
        
        /// <summary>
        /// Moves each bin's lower edge value into the nearest new bin. Example: original range 0 to
        /// 100 and new range 0 to 50; source bin 30 (value 30) goes to new bin 60. Values outside
        /// the new range are dropped, and bins that land on the same target add up.
        /// </summary>
        private int[] AdjustForScaling(int[] sourceHistogram)
        {
            // The result always has the full bin count, whatever the length of the source array,
            // which the loop walks in full.
            var retValue = new int[HistogramEntity.BinCount];
            double origBinPitch = (_origProduct.MaxScaledValue - _origProduct.MinScaledValue) / HistogramEntity.BinCount;
            double newBinPitch = (_productData.MaxScaledValue - _productData.MinScaledValue) / HistogramEntity.BinCount;
            for (int i = 0; i < sourceHistogram.Length; i++)
            {
                // Empty bins add nothing, so they are skipped before any arithmetic.
                if (sourceHistogram[i] == 0) continue;
                var measuredValue = _origProduct.MinScaledValue + (i * origBinPitch);
                // A value exactly on either end of the new range is kept.
                if ((measuredValue < _productData.MinScaledValue) || (measuredValue > _productData.MaxScaledValue))
                    continue;
                // Halfway positions round up: with a new pitch of 0.5, a value 1.25 above the new
                // minimum gives 2.5 and lands in bin 3.
                var newBin = (int) Math.Round((measuredValue - _productData.MinScaledValue) /
                                            newBinPitch, MidpointRounding.AwayFromZero);
                // A value equal to the new maximum gives the bin count itself, one past the last
                // index, and is dropped here; so is any other index outside the array.
                if (newBin < 0 || newBin > retValue.Length - 1) continue;
                retValue[newBin] += sourceHistogram[i];
            }

            return retValue;
        }
        
        /// <summary>
        /// A payload that resets all fields also captures a deep copy as the baseline. Later
        /// payloads without the flag only replace the current product, so later tallies are
        /// remapped from the baseline range into the new one.
        /// </summary>
        private void InitializeModel(ProductChangedPayload payload)
        {
            if (payload.ResetAllFields)
            {
                _origProduct = payload.Product.DeepClone();
            }
            _productData = payload.Product;
            
            // A null product leaves the labels, titles and markers as they were.
            if (_productData == null) return;
            InitializeStdHist();
        }

        private void InitializeStdHist()
        {
            _colSeriesSensor.Title = "Counts";
            ProductName = _productData.ProductLabel;
            // Counts show as whole numbers unless scan-frame mode below switches the formatter to
            // three decimals.
            YaxisFormatter = x => x.ToString("N0");
            XaxisTitle = _productData.UnitOfMeasureLabel;
            HighHighVisibility = _productData.EnableHighHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            HighVisibility = _productData.EnableHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowVisibility = _productData.EnableLowAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowLowVisibility = _productData.EnableLowLowAlarm ? Visibility.Visible : Visibility.Collapsed;
            if (_productData.HostStatusByte1.IsScanFrameMode)
            {
                // Scan-frame bins hold values along the frame, labelled as on the optimize page.
                XaxisTitle = "Position (mm)";
                YaxisTitle = _productData.UnitOfMeasureLabel;
                YaxisFormatter = x => x.ToString("N3");
            }

            // Each label is a bin's lower edge. Example with 100 bins and a range of 0 to 200: the
            // pitch is 2, so the labels are 0.00, 2.00 and so on up to 198.00.
            var binPitch = (_productData.MaxScaledValue - _productData.MinScaledValue) / HistogramEntity.BinCount;
            var labels = new List<string>();
            for (int i = 0; i < HistogramEntity.BinCount; i++)
            {
                labels.Add((_productData.MinScaledValue + i * binPitch).ToString("N2"));
            }
            XaxisLabels = labels.ToArray();
            // Setpoints become fractional bin positions. With that pitch of 2 and a high-high
            // setpoint of 150, the marker sits at bin 75. A pitch of 0.01 or less gives NaN for
            // all four.
            HighHighSetpointBin = (binPitch > 0.01) ? (_productData.HighHighSetpoint - _productData.MinScaledValue) / binPitch : double.NaN;
            HighSetpointBin = (binPitch > 0.01) ? (_productData.HighSetpoint - _productData.MinScaledValue ) / binPitch : double.NaN;
            LowSetpointBin = (binPitch > 0.01) ? (_productData.LowSetpoint - _productData.MinScaledValue) / binPitch : double.NaN;
            LowLowSetpointBin = (binPitch > 0.01) ? (_productData.LowLowSetpoint - _productData.MinScaledValue) / binPitch : double.NaN;
        }

        /// <summary>
        /// Disposing the tokens unsubscribes both handlers, so no further tallies or product
        /// changes reach this instance.
        /// </summary>
        public void Destroy()
        {
            _tallyToken?.Dispose();
            _productToken?.Dispose();
        }
    }
}
