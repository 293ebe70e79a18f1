// Stand-in for LiveCharts (SeriesCollection, ISeriesView), written from this project's callers.
using System.Collections.ObjectModel;
using LiveCharts.Definitions.Series;

namespace LiveCharts
{
    /// <summary>
    /// The series a chart shows.
    /// </summary>
    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }
}

namespace LiveCharts.Definitions.Series
{
    /// <summary>
    /// A series: a title and the values it plots.
    /// </summary>
    public interface ISeriesView
    {
        string Title { get; set; }

        IChartValues Values { get; set; }
    }
}
