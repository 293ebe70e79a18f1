/*
 * Feeds a live SPC chart for the running product. Each scaled measurement is plotted as it
 * arrives, and while the product's calibration table differs from the baseline captured at the
 * last reset, a second series shows what the same readings would give under the edited table.
 * Product-change events arrive on the UI thread and set labels, axis limits, alarm lines and the
 * two interpolation splines. SPC data events append points numbered by a running sample counter
 * and trim both series to a sliding window, then republish the kept values for statistics. Destroy
 * drops both subscriptions.
 */
using System;
using System.Linq;
using System.Windows;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.Core.Properties;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using BelteTix.WpfUserControls.PubSubEvents;
using LiveCharts;
using LiveCharts.Configurations;
using MathNet.Numerics.Interpolation;
using NLog;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using ProcessMeasuredValues = BelteTix.NIR.Controller.Common.ProcessMeasuredValues;
using MeasureModel = BelteTix.WpfUserControls.Models.MeasureModel;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class OptimizeProductSpcChartViewModel : BindableBase, IDestructible
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _spcToken;
        private readonly SubscriptionToken _productToken;
        private double _xmin;
        private double _xmax;
        /// <summary>
        /// NaN leaves the LiveCharts axis limits automatic until a product supplies its scaled
        /// range.
        /// </summary>
        private double _ymin = Double.NaN;
        private double _ymax = Double.NaN;
        private string _yaxisLabel = "Y-axis label";
        private string _productName = "SPC";
        /// <summary>
        /// Running sample number shared by both series; it only grows and is never reset here, so X
        /// values keep rising across product changes.
        /// </summary>
        private long _sampleNo;
        private double _currentBinWidth;
        private int _maxChartLength;
        private double _mostRecentSpcValue;
        private ProductData _currentProduct = ProductData.InvalidProduct;
        /// <summary>
        /// Baseline copy of the product taken on a reset; later product updates are compared
        /// against it to decide whether the calibration table was edited.
        /// </summary>
        private ProductData _clonedProduct = ProductData.InvalidProduct;
        private Visibility _highHighVisibility;
        private Visibility _highVisibility;
        private Visibility _lowLowVisibility;
        private Visibility _lowVisibility;
        private double _highHighSetpoint;
        private double _highSetpoint;
        private double _lowLowSetpoint;
        private double _lowSetpoint;
        /// <summary>
        /// Maps a sensor value to an engineering value using the edited (current) table.
        /// </summary>
        private LinearSpline _splineEditedDataToEngValue;
        /// <summary>
        /// Maps an engineering value back to a sensor value using the baseline table; the edited
        /// series chains this spline with the one above.
        /// </summary>
        private LinearSpline _splineActualDataToSensorValue;
        /// <summary>
        /// Set only by InitializeModel; while false, incoming samples add nothing to the edited
        /// series.
        /// </summary>
        private bool _calTblChanged;
        private double? _lastValue;
        public bool DisableAnimations { get; set; } = Settings.Default.DisableAnimations;
        /// <summary>
        /// Gets a point only for samples that arrive while the calibration table differs from the
        /// baseline, so its X values can have gaps.
        /// </summary>
        public ChartValues<MeasureModel> SpcChartValuesEdited { get; } = new ChartValues<MeasureModel>();

        public ChartValues<MeasureModel> SpcChartValues { get; }  = new ChartValues<MeasureModel>();
        

        #region Constructors
        public OptimizeProductSpcChartViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            // No thread option is given, so this handler runs on the publishing thread, unlike the
            // product handler below.
            _spcToken = _eventAggregator.GetEvent<NewSpcDataEvent>().Subscribe(UpdateSeries);
            _productToken = _eventAggregator.GetEvent<NewProductRunningEvent>()
                .Subscribe(InitializeModel, ThreadOption.UIThread);

            // Registers a global LiveCharts mapper for MeasureModel, so every chart plotting that
            // type takes X from XValue and Y from YValue.
            Charting
                .For<MeasureModel>(Mappers.Xy<MeasureModel>().X(model => model.XValue)
                    .Y(model => model.YValue));

            // The window width comes from settings; Xmax starts equal to it so the empty chart
            // shows a full window.
            MaxChartLength = Properties.Settings.Default.SpcChartMaxPts;
            Xmin = 0;
            Xmax = MaxChartLength;

            // Three decimals with group separators, e.g. 1234.56789 shows as "1,234.568" in an
            // English culture.
            YaxisFormatter = x => x.ToString("N3");
        }
        #endregion

        #region Properties

        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }
        public double Xmin
        {
            get => _xmin;
            set => SetProperty(ref _xmin, value);
        }

        public double Xmax
        {
            get => _xmax;
            set => SetProperty(ref _xmax, value);
        }

        public string YaxisLabel
        {
            get => _yaxisLabel;
            set => SetProperty(ref _yaxisLabel, value);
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

        public double MostRecentSpcValue
        {
            get => _mostRecentSpcValue;
            set => SetProperty(ref _mostRecentSpcValue, value);
        }

        public ProductData CurrentProduct
        {
            get => _currentProduct;
            set => SetProperty(ref _currentProduct, value);
        }

        public Visibility HighHighVisibility
        {
            get => _highHighVisibility;
            set => SetProperty(ref _highHighVisibility, value);
        }

        public Visibility HighVisibility
        {
            get => _highVisibility;
            set => SetProperty(ref _highVisibility, value);
        }

        public Visibility LowLowVisibility
        {
            get => _lowLowVisibility;
            set => SetProperty(ref _lowLowVisibility, value);
        }

        public Visibility LowVisibility
        {
            get => _lowVisibility;
            set => SetProperty(ref _lowVisibility, value);
        }

        public double HighHighSetpoint
        {
            get => _highHighSetpoint;
            set => SetProperty(ref _highHighSetpoint, value);
        }

        public double HighSetpoint
        {
            get => _highSetpoint;
            set => SetProperty(ref _highSetpoint, value);
        }

        public double LowSetpoint
        {
            get => _lowSetpoint;
            set => SetProperty(ref _lowSetpoint, value);
        }

        public double LowLowSetpoint
        {
            get => _lowLowSetpoint;
            set => SetProperty(ref _lowLowSetpoint, value);
        }

        public double? LastValue
        {
            get => _lastValue;
            set => SetProperty(ref _lastValue, value);
        }

        public Func<double, string> YaxisFormatter { get; set; }

        public int MaxChartLength
        {
            get => _maxChartLength;
            set 
            {
                SetProperty(ref _maxChartLength, value);
                // Each change is written straight back to the in-memory settings, so the next view
                // model built starts with the same window width.
                Properties.Settings.Default.SpcChartMaxPts = _maxChartLength;
            }
        }
                
        #endregion

        private void InitializeModel(ProductChangedPayload payload)
        {
            if (payload.ResetAllFields)
            {
                // clone the product so it doesn't change when the old one is replaced
                _clonedProduct = payload.Product.DeepClone();
                // One hundredth of the scaled range, e.g. a range of 0 to 50 gives 0.5.
                _currentBinWidth = (_clonedProduct.MaxScaledValue - _clonedProduct.MinScaledValue) / 100.0;
            }
            
            var product = payload.Product;

            // This check comes after the clone step, so a reset payload must carry a product even
            // though a null product is otherwise tolerated here: it keeps the current product,
            // whose calibration filter the data handler reads.
            if (product == null)
            {
                return;
            }

            CurrentProduct = product;

            ProductName = product.ProductLabel;
            YaxisLabel = product.UnitOfMeasureLabel;
            Ymin = product.MinScaledValue;
            Ymax = product.MaxScaledValue;

            HighHighVisibility = product.EnableHighHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            HighVisibility = product.EnableHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowVisibility = product.EnableLowAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowLowVisibility = product.EnableLowLowAlarm ? Visibility.Visible : Visibility.Collapsed;

            HighHighSetpoint = product.HighHighSetpoint;
            HighSetpoint = product.HighSetpoint;
            LowSetpoint = product.LowSetpoint;
            LowLowSetpoint = product.LowLowSetpoint;

            // Compares both calibration columns element by element; a difference in either column
            // counts as an edited table.
            var sensorHasChanged = !_clonedProduct.SensorValues.SequenceEqual(CurrentProduct.SensorValues);
            var engHasChanged = !_clonedProduct.EngScaleValue.SequenceEqual(CurrentProduct.EngScaleValue);

            if (sensorHasChanged || engHasChanged)
            {
                // Index 0 is always kept, while later rows with a zero in either column are
                // skipped. For example, sensor {0, 2, 0, 5} with eng {0, 10, 0, 30} gives the
                // points (0,0), (2,10) and (5,30).
                var x1 = new[] { _clonedProduct.SensorValues[0] }.ToList();
                var y1 = new[] { _clonedProduct.EngScaleValue[0] }.ToList();
                for (var i = 1; i < _clonedProduct.SensorValues.Length; i++)
                {
                    if (_clonedProduct.SensorValues[i] != 0 && _clonedProduct.EngScaleValue[i] != 0)
                    {
                        x1.Add(_clonedProduct.SensorValues[i]);
                        y1.Add(_clonedProduct.EngScaleValue[i]);
                    }
                }

                // Arguments are swapped (engineering values as the abscissa), so this spline
                // inverts the baseline table.
                _splineActualDataToSensorValue = LinearSpline.Interpolate(y1, x1);

                var x2 = new[] { CurrentProduct.SensorValues[0] }.ToList();
                var y2 = new[] { CurrentProduct.EngScaleValue[0] }.ToList();
                for (var i = 1; i < CurrentProduct.SensorValues.Length; i++)
                {
                    if (CurrentProduct.SensorValues[i] != 0 && CurrentProduct.EngScaleValue[i] != 0)
                    {
                        x2.Add(CurrentProduct.SensorValues[i]);
                        y2.Add(CurrentProduct.EngScaleValue[i]);
                    }
                }

                // Built from the current table in its natural direction, sensor to engineering.
                _splineEditedDataToEngValue = LinearSpline.Interpolate(x2, y2);
                _calTblChanged = true;
            }
            else
            {
                _calTblChanged = false;
            }
        }

        private void UpdateSeries(SpcDataArgs spcDataArgs)
        {
            // The product's calibration filter chooses which of the two measured-value buffers is
            // plotted; any value other than M1 selects M2.
            var measuredValues = _currentProduct.CalFilter == (byte)CalFilterMode.M1
                ? spcDataArgs.SpcDataActual.ProcessValuesM1
                : spcDataArgs.SpcDataActual.ProcessValuesM2;

            // Data before the end marker is valid; a full buffer has no marker and is read whole.
            var lastIndex = measuredValues.IsPartiallyFull() ? measuredValues.IndexOfEndMarker() : measuredValues.ScaledData.Length;
            Log.Debug("SPC values read {0}", lastIndex);

            FillSpcValues(measuredValues, lastIndex);


            Xmax = _sampleNo;
            // The window starts at the oldest kept point, or collapses to Xmax when nothing has
            // been plotted yet.
            Xmin = SpcChartValues.Count > 0 ? SpcChartValues[0].XValue : Xmax;
            // Null when the series is empty.
            LastValue = SpcChartValues.LastOrDefault()?.YValue;

            // Statistics cover only the points still inside the window, not every sample ever
            // received.
            var data = SpcChartValues.Select(x => x.YValue).ToArray();
            _eventAggregator.GetEvent<RefreshSpcStatsEvent>().Publish(new SpcStatsArgs(data));
        }

        private void FillSpcValues(ProcessMeasuredValues measuredValues, int lastIndex)
        {
            for (var i = 0; i < lastIndex; i++)
            {
                var newActual = measuredValues.ScaledData[i];
                // Numbering starts at 1, because the counter is incremented before the first point
                // is added.
                _sampleNo++;

                SpcChartValues.Add(new MeasureModel(_sampleNo, newActual));

                // The edited value is computed per sample from the splines built at the last
                // product event, so a table edit affects only samples that arrive after it.
                if (_calTblChanged)
                {
                    var edited = CalculateEditedSpcData(newActual);
                    SpcChartValuesEdited.Add(new MeasureModel(_sampleNo, edited));
                }
                
                // Only the final value of the batch is published; when lastIndex is 0 the loop
                // does not run and MostRecentSpcValue keeps its previous value.
                if (i == lastIndex - 1)
                {
                    MostRecentSpcValue = newActual;
                }
            }

            // Keeps the latest MaxChartLength sample numbers. For example, with a window of 500
            // and a counter at 1203, points 703 and below are removed and 704 to 1203 remain.
            var firstSampleNo = _sampleNo - MaxChartLength;
            // The matches are copied to a list first because removing items from the collection
            // while enumerating it would throw.
            foreach (var valueModel in SpcChartValues.Where(x => x.XValue <= firstSampleNo).ToList())
            {
                SpcChartValues.Remove(valueModel);
            }
            foreach (var valueModel in SpcChartValuesEdited.Where(x => x.XValue <= firstSampleNo).ToList())
            {
                SpcChartValuesEdited.Remove(valueModel);
            }
        }

        private double CalculateEditedSpcData(double actualEngValue)
        {
            // Reverses the baseline calibration to recover the sensor reading behind the plotted
            // value, then applies the edited calibration to it.
            var sensorValue = _splineActualDataToSensorValue.Interpolate(actualEngValue);
            var newEngValue = _splineEditedDataToEngValue.Interpolate(sensorValue);
            // When the splines yield an infinite or NaN result, the unedited value is plotted
            // instead, so the edited series still gets a point for the sample.
            if (double.IsInfinity(newEngValue) || double.IsNaN(newEngValue))
            {
                newEngValue = actualEngValue;
            }
            return newEngValue;
        }

        public void Destroy()
        {
            // Disposing the tokens unsubscribes both handlers, so the aggregator stops calling
            // into this instance.
            _productToken?.Dispose();
            _spcToken?.Dispose();
        }
    }
}
