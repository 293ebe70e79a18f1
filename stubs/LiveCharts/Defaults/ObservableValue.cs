// Stand-in for LiveCharts (LiveCharts.Defaults.ObservableValue), written from this project's callers.
using System.ComponentModel;

namespace LiveCharts.Defaults
{
    /// <summary>
    /// A single value that notifies when it changes, so a point can be updated in place.
    /// </summary>
    public class ObservableValue : INotifyPropertyChanged
    {
        private double _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
