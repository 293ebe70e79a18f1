/*
 * Holds one LiveCharts column series of histogram bins, plus bindable axis labels, four limit
 * setpoints and their visibilities. The constructor fills the bin slots and adds the single
 * series. BinCount rebuilds those slots, and UpdateSeriesWith writes new counts into them, moving
 * to the series' dispatcher thread when called from another thread. The chart updates by changing
 * each ObservableValue in place, so the value list, series and SeriesCollection objects stay the
 * same.
 */
namespace BelteTix.WpfUserControls.ViewModels;
using System;
using System.Windows;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;

public class HistogramDataBaseViewModel : Prism.Mvvm.BindableBase
{
    private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// The array starts with 100 null entries that the constructor then replaces, matching the
    /// default _binCount of 100.
    /// </summary>
    private readonly ChartValues<ObservableValue> _chartValues = new(new ObservableValue[100]);
    private readonly ColumnSeries _colSeriesGood;

    private string[] _xaxisLabels;

    /// <summary>
    /// Read from settings once, when the object is created; later changes raise no PropertyChanged.
    /// </summary>
    public bool DisableAnimations { get; set; } =
        BelteTix.NIR.Core.Properties.Settings.Default.DisableAnimations;

    private Visibility _highHighVisibility;

    private Visibility _highVisibility;

    private Visibility _lowLowVisibility;

    private Visibility _lowVisibility;
    private double _highHighSetpoint;
    private double _highSetpoint;
    private double _lowLowSetpoint;
    private double _lowSetpoint;
    private string _xaxisLabel = "X-axis label";
    private string _yaxisLabel = "Counts";
    private int _binCount = 100;
    /// <summary>
    /// NaN until a caller sets a scaled range.
    /// </summary>
    private double _minScaledValue = double.NaN;
    private double _maxScaledValue = double.NaN;

    public HistogramDataBaseViewModel()
    {
        this.SeriesCollection = new SeriesCollection();

        // Each slot needs its own ObservableValue, because UpdateSeriesWith sets .Value on it and
        // a null entry would throw there.
        for (int i = 0; i < _chartValues.Count; i++)
        {
            _chartValues[i] = new ObservableValue();
        }

        // Create the good column series
        var goodBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Brushes.LightBlue.Color)
        {
            Opacity = 0.7
        };

        this._colSeriesGood = new ColumnSeries
        {
            Fill = goodBrush,
            Values = _chartValues,
            ColumnPadding = 1,
            MaxColumnWidth = double.PositiveInfinity,
        };

        SeriesCollection.Add(_colSeriesGood);
    }

    public SeriesCollection SeriesCollection { get; }

    public int BinCount
    {
        get => _binCount;
        // Raises no PropertyChanged; the chart follows only through the shared _chartValues
        // collection. The value must be non-negative for the array allocation. Any counts already
        // shown are discarded, so new data must follow.
        set
        {
            _binCount = value;
            _chartValues.Clear();
            // AddRange of a fresh array inserts nulls, so the loop below must replace every entry
            // before the next update.
            _chartValues.AddRange(new ObservableValue[_binCount]);
            for (int i = 0; i < _chartValues.Count; i++)
            {
                _chartValues[i] = new ObservableValue();
            }
        }
    }

    public string Title
    {
        // Write-only; it goes straight onto the series, which shows the title, for example in a
        // legend.
        set => _colSeriesGood.Title = value;
    }

    public double MinScaledValue
    {
        get => _minScaledValue;
        // Prism's SetProperty stores the value and raises PropertyChanged only when it differs
        // from the current one.
        set => SetProperty(ref _minScaledValue, value, nameof(MinScaledValue));
    }

    public double MaxScaledValue
    {
        get => _maxScaledValue;
        set => SetProperty(ref _maxScaledValue, value, nameof(MaxScaledValue));
    }

    public string XaxisLabel
    {
        get => _xaxisLabel;
        set => SetProperty(ref _xaxisLabel, value, nameof(XaxisLabel));
    }

    public string YaxisLabel
    {
        get => _yaxisLabel;
        set => SetProperty(ref _yaxisLabel, value, nameof(YaxisLabel));
    }

    public string[] Labels
    {
        get => _xaxisLabels;
        set => SetProperty(ref _xaxisLabels, value, nameof(Labels));
    }

    public Func<double, string> YaxisFormatter { get; set; }

    public Visibility HighHighVisibility
    {
        get => _highHighVisibility;
        set => SetProperty(ref _highHighVisibility, value, nameof(HighHighVisibility));
    }

    public Visibility HighVisibility
    {
        get => _highVisibility;
        set => SetProperty(ref _highVisibility, value, nameof(HighVisibility));
    }

    public Visibility LowLowVisibility
    {
        get => _lowLowVisibility;
        set => SetProperty(ref _lowLowVisibility, value, nameof(LowLowVisibility));
    }

    public Visibility LowVisibility
    {
        get => _lowVisibility;
        set => SetProperty(ref _lowVisibility, value, nameof(LowVisibility));
    }

    public double HighHighSetpoint
    {
        get { return _highHighSetpoint; }
        set { SetProperty(ref _highHighSetpoint, value, nameof(HighHighSetpoint)); }
    }

    public double HighSetpoint
    {
        get { return _highSetpoint; }
        set { SetProperty(ref _highSetpoint, value, nameof(HighSetpoint)); }
    }

    public double LowSetpoint
    {
        get { return _lowSetpoint; }
        set { SetProperty(ref _lowSetpoint, value, nameof(LowSetpoint)); }
    }

    public double LowLowSetpoint
    {
        get { return _lowLowSetpoint; }
        set { SetProperty(ref _lowLowSetpoint, value, nameof(LowLowSetpoint)); }
    }

    public void UpdateSeriesWith(double[] histogramData)
    {
        try
        {
            // ObservableValue changes drive chart redraws, so they are made on the thread that
            // owns the series.
            if (_colSeriesGood.Dispatcher.CheckAccess())
            {
                // Extra data or extra bins are ignored. For example, with 100 bins and 60 values,
                // bins 0 to 59 change and bins 60 to 99 keep their previous counts.
                int minLength = Math.Min(_chartValues.Count, histogramData.Length);

                for (int i = 0; i < minLength; i++)
                {
                    _chartValues[i].Value = histogramData[i];
                }
            }
            else
            {
                // Invoke is synchronous, so the caller returns only after the bins are written on
                // the UI thread by this same method.
                _colSeriesGood.Dispatcher.Invoke(() =>
                {
                    UpdateSeriesWith(histogramData);
                });
            }
        }
        catch (Exception ex)
        {
            // A null histogramData or a dispatcher failure ends up here; it is logged and rethrown
            // to the caller.
            _log.Log(NLog.LogLevel.Error, ex, "Unable to update histogram view");
            throw;
        }
    }
}
