// Stand-in for LiveCharts.Wpf (Series, LineSeries, ColumnSeries), written from this project's callers.
using System.Windows.Media;
using System.Windows.Threading;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A series bound to the dispatcher of the thread that made it. View models build series, so
    /// no field is of a PresentationCore/PresentationFramework type.
    /// </summary>
    public abstract class Series : DispatcherObject, ISeriesView
    {
        public string Title { get; set; }

        public IChartValues Values { get; set; }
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
