using BelteTix.WpfUserControls.PubSubEvents;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;

namespace BelteTix.WpfUserControls.ViewModels
{
    /// <summary>
    /// ViewModel responsible for managing and updating alarm counts for different alarm types.
    /// Implements IDestructible to ensure proper cleanup when the ViewModel is no longer needed.
    /// </summary>
    public class HistogramAlarmCountsViewModel : BindableBase, IDestructible
    {
        // Token to manage the subscription to the event
        private readonly SubscriptionToken _token;

        // Backing fields for alarm counts
        private int _lopCount;
        private int _highHighCount;
        private int _highCount;
        private int _lowCount;
        private int _lowLowCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="HistogramAlarmCountsViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">Prism event aggregator for subscribing to events.</param>
        public HistogramAlarmCountsViewModel(IEventAggregator eventAggregator)
        {
            // Subscribe to the event and store the token for later cleanup
            _token = eventAggregator?.GetEvent<NewAlarmCountDataEvent>().Subscribe(UpdateModel);
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the count of LOP alarms.
        /// </summary>
        public int LopCount
        {
            // Each setter raises PropertyChanged only when the value differs, so repeated
            // identical updates cause no redraw.
            get { return _lopCount; }
            set { SetProperty(ref _lopCount, value); }
        }

        /// <summary>
        /// Gets or sets the count of High-High (HH) alarms.
        /// </summary>
        public int HighHighCount
        {
            get { return _highHighCount; }
            set { SetProperty(ref _highHighCount, value); }
        }

        /// <summary>
        /// Gets or sets the count of High (H) alarms.
        /// </summary>
        public int HighCount
        {
            get { return _highCount; }
            set { SetProperty(ref _highCount, value); }
        }

        /// <summary>
        /// Gets or sets the count of Low (L) alarms.
        /// </summary>
        public int LowCount
        {
            get { return _lowCount; }
            set { SetProperty(ref _lowCount, value); }
        }

        /// <summary>
        /// Gets or sets the count of Low-Low (LL) alarms.
        /// </summary>
        public int LowLowCount
        {
            get { return _lowLowCount; }
            set { SetProperty(ref _lowLowCount, value); }
        }

        #endregion

        /// <summary>
        /// Updates the alarm counts based on the received alarm data.
        /// </summary>
        /// <param name="alarmCounts">The alarm data containing the updated alarm counts.</param>
        private void UpdateModel(AlarmDataModel alarmCounts)
        {
            // All five counts are overwritten from each message; a missing payload (null) would
            // throw here.
            LopCount = alarmCounts.LopCount;
            HighHighCount = alarmCounts.HighHighCount;
            HighCount = alarmCounts.HighCount;
            LowCount = alarmCounts.LowCount;
            LowLowCount = alarmCounts.LowLowCount;
        }

        /// <summary>
        /// Cleans up resources and unsubscribes from events when the ViewModel is destroyed.
        /// </summary>
        public void Destroy()
        {
            // Disposing the token ends the subscription; without it, the aggregator keeps
            // delivering updates to this instance after its view is gone.
            _token?.Dispose();
        }
    }
}
