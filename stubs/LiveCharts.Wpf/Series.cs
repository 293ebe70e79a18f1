// Stand-in for LiveCharts.Wpf (Series, LineSeries, ColumnSeries), written from this project's callers.
using System;
using System.Windows;
using System.Windows.Media;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A series bound to the dispatcher of the thread that made it. View models build series, so
    /// no field is of a PresentationCore/PresentationFramework type. A Freezable (WindowsBase), so a
    /// series declared in a chart's XAML binds its Values to the chart's DataContext.
    /// </summary>
    public abstract class Series : Freezable, ISeriesView
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values), typeof(IChartValues), typeof(Series));

        public string Title { get; set; }

        public IChartValues Values
        {
            get => (IChartValues)GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public class LineSeries : Series
    {
    }

    public class ColumnSeries : Series
    {
        private object _fill;

        public Brush Fill
        {
            get => (Brush)_fill;
            set => _fill = value;
        }

        public double ColumnPadding { get; set; }

        public double MaxColumnWidth { get; set; }
    }
}
