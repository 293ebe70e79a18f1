/*
 * Mirrors the summary statistics of each histogram published on RefreshHistogramEvent as bindable
 * properties. The subscription is made only when an aggregator is passed, and Destroy disposes it.
 */
using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.PubSubEvents;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class HistogramStatsViewModel : BindableBase, IDestructible
    {
        private readonly SubscriptionToken _token;
        private double _mean;
        private double _stdDev;
        private double _minimum;
        private double _maximum;
        private double _lastValue;

        public HistogramStatsViewModel(IEventAggregator eventAggregator)
        {
            // With a null aggregator nothing is subscribed and _token stays null.
            _token = eventAggregator?.GetEvent<RefreshHistogramEvent>().Subscribe(UpdateStats);
        }

        #region Properties & Fields
        public double Mean
        {
            get { return _mean; }
            set { SetProperty(ref _mean, value); }
        }

        public double StdDev
        {
            get { return _stdDev; }
            set { SetProperty(ref _stdDev, value); }
        }

        public double Minimum
        {
            get { return _minimum; }
            set { SetProperty(ref _minimum, value); }
        }

        public double Maximum
        {
            get { return _maximum; }
            set { SetProperty(ref _maximum, value); }
        }

        public double LastValue
        {
            get { return _lastValue; }
            set { SetProperty(ref _lastValue, value); }
        }
        #endregion

        /// <summary>
        /// Each event overwrites the maximum, minimum, mean and standard deviation with the values
        /// of the latest histogram; nothing carries over from earlier events.
        /// </summary>
        private void UpdateStats(HistogramArgs args)
        {
            Maximum = args.HistogramEntity.Max;
            Minimum = args.HistogramEntity.Min;
            Mean = args.HistogramEntity.Mean;
            StdDev = args.HistogramEntity.StdDev;
        }

        public void Destroy()
        {
            _token?.Dispose();
        }
    }
}
