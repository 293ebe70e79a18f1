// Stand-in for LiveCharts (ChartValues, IChartValues), written from this project's callers.
using System.Collections;
using System.Collections.Generic;

namespace LiveCharts
{
    /// <summary>
    /// The values a series plots.
    /// </summary>
    public interface IChartValues : IEnumerable
    {
        int Count { get; }
    }

    /// <summary>
    /// Holds a series' values (null slots allowed). Callers change it from timer threads while
    /// others read it, so every access takes a lock and enumeration walks a copy.
    /// </summary>
    public class ChartValues<T> : IChartValues, IEnumerable<T>
    {
        private readonly List<T> _values;

        public ChartValues()
        {
            _values = new List<T>();
        }

        public ChartValues(IEnumerable<T> collection)
        {
            _values = new List<T>(collection);
        }

        public int Count
        {
            get { lock (_values) return _values.Count; }
        }

        public T this[int index]
        {
            get { lock (_values) return _values[index]; }
            set { lock (_values) _values[index] = value; }
        }

        public void Add(T value)
        {
            lock (_values) _values.Add(value);
        }

        public void AddRange(IEnumerable<T> values)
        {
            lock (_values) _values.AddRange(values);
        }

        public bool Remove(T value)
        {
            lock (_values) return _values.Remove(value);
        }

        public void Clear()
        {
            lock (_values) _values.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_values) return ((IEnumerable<T>)_values.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
