/*
 * Keeps a rolling SPC chart for the running product. NewSpcDataEvent readings pass through
 * UpdateSeries into SpcChartValues, each numbered by a running sample counter, and the series is
 * trimmed to the last MaxChartLength points. Each batch's Y values are then republished as
 * RefreshSpcStatsEvent. NewProductRunningEvent drives InitializeModel, which copies the product's
 * labels, scale and alarm setpoints into bound properties. When the product's calibration table
 * differs from the copy taken at the last reset, a second series, SpcChartValuesEdited, shows each
 * reading re-mapped through the edited table.
 */
using System;
using System.Linq;
using System.Windows;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using LiveCharts;
using LiveCharts.Configurations;
using MathNet.Numerics.Interpolation;
using NLog;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.Core.Properties;
using BelteTix.NIR.ModuleHome.Properties;
using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.PubSubEvents;
using Settings = BelteTix.NIR.ModuleHome.Properties.Settings;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    /// <summary>
    /// Implements IDestructible so Prism can call Destroy when the view is torn down; Destroy
    /// disposes both event subscriptions, after which no further readings or products reach this
    /// instance.
    /// </summary>
    public class HomeProductSpcChartViewModel: BindableBase, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Both tokens are kept only so that Destroy can dispose them.
        /// </summary>
        private readonly SubscriptionToken _spcDataToken;
        private readonly SubscriptionToken _newProductToken;
        
        /// <summary>
        /// Holds readings re-mapped through the edited calibration table. It gains points only
        /// while _calTblChanged is true, and FillSpcValues trims it by the same sample-number
        /// window as SpcChartValues, so its X values line up with the raw series.
        /// </summary>
        public ChartValues<MeasureModel> SpcChartValuesEdited { get; } = new ChartValues<MeasureModel>();
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private string _yaxisLabel = "Y-axis label";
        /// <summary>
        /// Stays NaN until a product arrives and InitializeModel copies in the product's scaled
        /// minimum and maximum.
        /// </summary>
        private double _ymin = double.NaN;
        private double _ymax = double.NaN;
        private double _xmin;
        private double _xmax;
        /// <summary>
        /// Running sample counter shared by both series and used as each point's X value; nothing
        /// here resets it, so it keeps counting across product changes.
        /// </summary>
        private long _sampleNo;
        private int _maxChartLength;
        private double _mostRecentSpcValue;
        private string _productName = "SPC";
        private ProductData _currentProduct = ProductData.InvalidProduct;
        private Visibility _highHighVisibility;
        private Visibility _highVisibility;
        private Visibility _lowLowVisibility;
        private Visibility _lowVisibility;
        private double _highHighSetpoint;
        private double _highSetpoint;
        private double _lowLowSetpoint;
        private double _lowSetpoint;
        /// <summary>
        /// Both splines are built together in InitializeModel, and only when the calibration table
        /// changed. CalculateEditedSpcData runs only while _calTblChanged is true, so the splines
        /// are never read before they exist.
        /// </summary>
        private LinearSpline _splineEditedDataToEngValue;
        private LinearSpline _splineEditedDataToSensorValue;
        private bool _calTblChanged;
        /// <summary>
        /// Deep copy of the product, taken only from a payload with ResetAllFields set. Later
        /// payloads are compared against it to detect an edited calibration table, and its table
        /// maps readings back to sensor values.
        /// </summary>
        private ProductData _clonedProduct = ProductData.InvalidProduct;

        public ChartValues<MeasureModel> SpcChartValues { get; } = new ChartValues<MeasureModel>();

        #region Public properties

        /// <summary>
        /// Read once from the core settings when the view model is created.
        /// </summary>
        public bool DisableAnimations { get; set; } = Core.Properties.Settings.Default.DisableAnimations;

        public HomeProductSpcChartViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _spcDataToken = eventAggregator.GetEvent<NewSpcDataEvent>().Subscribe(UpdateSeries);
            _newProductToken = eventAggregator.GetEvent<NewProductRunningEvent>().Subscribe(InitializeModel);

            // Registers a global LiveCharts mapper so that MeasureModel plots XValue on X and
            // YValue on Y; it applies to every chart of that type, not just this one.
            Charting.For<MeasureModel>(Mappers.Xy<MeasureModel>().X(model => model.XValue).Y(model => model.YValue));

            // The backing field starts at 0, so a non-zero stored value triggers the setter
            // callback, which writes the same value back and saves the settings.
            MaxChartLength = Properties.Settings.Default.SpcChartMaxPts;

            Xmin = 0;
            Xmax = MaxChartLength;
            // Shows three decimals, so 1.5 is labelled "1.500".
            YaxisFormatter = x => x.ToString("N3");
        }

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

        public Func<double, string> YaxisFormatter { get; set; }

        /// <summary>
        /// SetProperty runs the callback only when the value really changes, and each change is
        /// saved to the module settings at once. The new limit takes effect at the next trim in
        /// FillSpcValues.
        /// </summary>
        public int MaxChartLength
        {
            get => _maxChartLength;
            set => SetProperty(ref _maxChartLength, value, 
                () => 
                {
                    Properties.Settings.Default.SpcChartMaxPts = _maxChartLength;
                    Properties.Settings.Default.Save();
                } );
        }

        #endregion

        #region Event handlers

        private void InitializeModel(ProductChangedPayload payload)
        {
            // Only a reset payload refreshes the baseline copy; other payloads are compared
            // against the last baseline, so successive edits all count against it.
            if ( payload.ResetAllFields )
            {
                _clonedProduct = Copy.DeepClone( payload.Product );
            }

            var product = payload.Product;
            CurrentProduct = product;

            // A null product still clears CurrentProduct but leaves the labels, setpoints and
            // splines as they were.
            if ( product is null )
            {
                return;
            }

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

            // SequenceEqual compares element by element in order, so a reordered table counts as
            // changed. The flag is recomputed on every payload, so restoring the original table
            // stops new edited points, while the points already drawn remain until they are
            // trimmed.
            bool areSensorValuesEqual = _clonedProduct.SensorValues.SequenceEqual(CurrentProduct.SensorValues);
            bool areEngValuesEqual = _clonedProduct.EngScaleValue.SequenceEqual(CurrentProduct.EngScaleValue);
            _calTblChanged = !areSensorValuesEqual || !areEngValuesEqual;

            if ( _calTblChanged )
            {
                // The two splines form a round trip. The baseline table maps an engineering value
                // back to its sensor value, then the current table maps that sensor value forward,
                // giving what the reading would show under the edited table.
                _splineEditedDataToEngValue = LinearSpline.Interpolate( CurrentProduct.SensorValues, CurrentProduct.EngScaleValue );
                _splineEditedDataToSensorValue = LinearSpline.Interpolate( _clonedProduct.EngScaleValue, _clonedProduct.SensorValues );
            }
        }

        #endregion

        private void UpdateSeries(SpcDataArgs spcArgs)
        {
            if (spcArgs == null)
            {
                return;
            }

            // CalFilter 0 selects the M1 process values; any other value selects M2.
            ProcessMeasuredValues measuredValues = spcArgs.ProductData.CalFilter == 0
                ? spcArgs.SpcDataActual.ProcessValuesM1
                : spcArgs.SpcDataActual.ProcessValuesM2;

            // The end-marker index is treated as a count: entries 0 to lastIndex-1 are read, so 5
            // means five readings and 0 means none. A full buffer has no marker and is read whole.
            var lastIndex = measuredValues.IsPartiallyFull() ? measuredValues.IndexOfEndMarker() : measuredValues.ScaledData.Length;

            Log.Debug("SPC values read {0}", lastIndex);
            FillSpcValues(measuredValues, lastIndex);

            // The X range follows the kept window. Xmax is the newest sample number, and Xmin is
            // the oldest kept point, or Xmax itself when the series is still empty, for example
            // after a first batch with lastIndex 0.
            Xmax = _sampleNo;
            Xmin = SpcChartValues.Count > 0 ? SpcChartValues[0].XValue : Xmax;

            double[] yValues = SpcChartValues.Select(x => x.YValue).ToArray();
            // Statistics cover the whole kept window on every batch, not just the new readings.
            _eventAggregator.GetEvent<RefreshSpcStatsEvent>().Publish(new SpcStatsArgs(yValues));
        }

        private void FillSpcValues(ProcessMeasuredValues measuredValues, int lastIndex)
        {
            for (int i = 0; i < lastIndex; i++)
            {
                double yValue = measuredValues.ScaledData[i];

                // The counter is incremented before the point is added, so the very first reading
                // gets X = 1.
                _sampleNo++;
                SpcChartValues.Add(new MeasureModel(_sampleNo, yValue));
                if ( _calTblChanged )
                {
                    double yValEdited = CalculateEditedSpcData( yValue );
                    SpcChartValuesEdited.Add( new MeasureModel( _sampleNo, yValEdited ) );
                }

                // Only the last reading of a batch becomes MostRecentSpcValue; an empty batch
                // leaves the previous value showing.
                if ( i == lastIndex - 1 )
                {
                    MostRecentSpcValue = yValue;
                }
            }

            // Only points with X greater than _sampleNo - MaxChartLength are kept. With
            // MaxChartLength 100 and _sampleNo 250, points 1 to 150 are removed and 151 to 250
            // stay, exactly 100 points.
            var firstSampleNo = _sampleNo - MaxChartLength;

            // ToList takes a snapshot, so removing items does not alter the sequence being
            // enumerated.
            foreach (var chartValue in SpcChartValues.Where(x => x.XValue <= firstSampleNo).ToList())
            {
                SpcChartValues.Remove(chartValue);
            }

            foreach (var chartValue in SpcChartValuesEdited.Where(x => x.XValue <= firstSampleNo).ToList())
            {
                SpcChartValuesEdited.Remove(chartValue);
            }
        }

        /// <summary>
        /// Worked example: if the baseline table maps engineering 10 to sensor 2 and the edited
        /// table maps sensor 2 to engineering 12, a reading of 10 is charted as 12 in the edited
        /// series.
        /// </summary>
        private double CalculateEditedSpcData(double actualEngValue)
        {
            double sensorValue = _splineEditedDataToSensorValue.Interpolate( actualEngValue );
            double engValue = _splineEditedDataToEngValue.Interpolate( sensorValue );

            // A non-finite result falls back to the unedited reading, so no NaN or infinite point
            // reaches the edited series.
            if (double.IsInfinity( engValue ) || double.IsNaN( engValue ))
            {
                engValue = actualEngValue;
            }

            return engValue;
        }

        public void Destroy()
        {
            _newProductToken?.Dispose();
            _spcDataToken?.Dispose();
        }
    }
}
