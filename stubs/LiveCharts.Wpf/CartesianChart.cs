// Stand-in for LiveCharts.Wpf (CartesianChart, Axis, AxesCollection), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A chart that holds the series and axes a view binds to it or declares in it. It draws nothing.
    /// </summary>
    public class CartesianChart : Control
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            nameof(Series), typeof(SeriesCollection), typeof(CartesianChart), new PropertyMetadata(OnSeriesChanged));

        /// <summary>
        /// Holds the series as Freezables of the chart, so bindings of series declared in XAML see its DataContext.
        /// </summary>
        private static readonly DependencyProperty SeriesViewsProperty = DependencyProperty.Register(
            "SeriesViews", typeof(FreezableCollection<Series>), typeof(CartesianChart));

        private readonly FreezableCollection<Series> _seriesViews = new FreezableCollection<Series>();

        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(
            nameof(AxisX), typeof(AxesCollection), typeof(CartesianChart), new PropertyMetadata(OnAxesChanged));

        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(
            nameof(AxisY), typeof(AxesCollection), typeof(CartesianChart), new PropertyMetadata(OnAxesChanged));

        public CartesianChart()
        {
            SetValue(SeriesViewsProperty, _seriesViews);
            Series = new SeriesCollection();
            AxisX = new AxesCollection();
            AxisY = new AxesCollection();
        }

        public SeriesCollection Series
        {
            get => (SeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public AxesCollection AxisX
        {
            get => (AxesCollection)GetValue(AxisXProperty);
            set => SetValue(AxisXProperty, value);
        }

        public AxesCollection AxisY
        {
            get => (AxesCollection)GetValue(AxisYProperty);
            set => SetValue(AxisYProperty, value);
        }

        protected override IEnumerator LogicalChildren => (AxisX ?? new AxesCollection()).Concat(AxisY ?? new AxesCollection()).GetEnumerator();

        /// <summary>
        /// Axes become logical children of the chart, so their bindings see its DataContext.
        /// </summary>
        private static void OnAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (CartesianChart)d;
            if (e.OldValue is AxesCollection oldAxes)
            {
                oldAxes.CollectionChanged -= chart.OnAxesCollectionChanged;
                foreach (var axis in oldAxes) chart.RemoveLogicalChild(axis);
            }

            if (e.NewValue is AxesCollection newAxes)
            {
                newAxes.CollectionChanged += chart.OnAxesCollectionChanged;
                foreach (var axis in newAxes) chart.AddLogicalChild(axis);
            }
        }

        private void OnAxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var axis in e.OldItems ?? Array.Empty<Axis>()) RemoveLogicalChild(axis);
            foreach (var axis in e.NewItems ?? Array.Empty<Axis>()) AddLogicalChild(axis);
        }

        private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (CartesianChart)d;
            if (e.OldValue is SeriesCollection oldSeries) oldSeries.CollectionChanged -= chart.OnSeriesCollectionChanged;
            if (e.NewValue is SeriesCollection newSeries) newSeries.CollectionChanged += chart.OnSeriesCollectionChanged;
            chart.OnSeriesCollectionChanged(null, null);
        }

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _seriesViews.Clear();
            foreach (var series in Series?.OfType<Series>() ?? Enumerable.Empty<Series>()) _seriesViews.Add(series);
        }
    }

    public class AxesCollection : ObservableCollection<Axis>
    {
    }

    /// <summary>
    /// An axis: its title, range and labels.
    /// </summary>
    public class Axis : FrameworkElement
    {
        /// <summary>
        /// Axis declares only these five properties and renders nothing, whereas the LiveCharts
        /// Axis also has further properties, such as its position and its separator.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(Axis));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register(
            nameof(Labels), typeof(IList<string>), typeof(Axis));

        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register(
            nameof(LabelFormatter), typeof(Func<double, string>), typeof(Axis));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public IList<string> Labels
        {
            get => (IList<string>)GetValue(LabelsProperty);
            set => SetValue(LabelsProperty, value);
        }

        public Func<double, string> LabelFormatter
        {
            get => (Func<double, string>)GetValue(LabelFormatterProperty);
            set => SetValue(LabelFormatterProperty, value);
        }
    }
}
