using BelteTix.WpfUserControls.PubSubEvents;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;

namespace BelteTix.WpfUserControls.ViewModels
{
    /// <summary>
    /// Provides properties and logic for displaying communication statistics (counts and percentages) for a module.
    /// </summary>
    public class CommStatisticsViewModelBase : BindableBase, IDestructible
    {
        private readonly SubscriptionToken _token;
        private ushort _rxCount;
        private ushort _txCount;
        private ushort _crcCount;
        private ushort _lengthErrCount;
        private ushort _timeoutCount;
        private double _rxPercent;
        private double _txPercent;
        private double _crcPercent;
        private double _lengthErrPercent;
        private double _timeoutPercent;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommStatisticsViewModelBase"/> class.
        /// </summary>
        /// <param name="eventAggregator">Prism event aggregator for subscribing to events.</param>
        public CommStatisticsViewModelBase(IEventAggregator eventAggregator)
        {
            // Subscribe to the event
            _token = eventAggregator?.GetEvent<CommCountsDataEvent>().Subscribe(UpdateStatistics);
        }

        /// <summary>Received message count.</summary>
        public ushort RxCount
        {
            get { return _rxCount; }
            set { SetProperty(ref _rxCount, value); }
        }

        /// <summary>Transmitted message count.</summary>
        public ushort TxCount
        {
            get { return _txCount; }
            set { SetProperty(ref _txCount, value); }
        }

        /// <summary>CRC error count.</summary>
        public ushort CrcCount
        {
            get { return _crcCount; }
            set { SetProperty(ref _crcCount, value); }
        }

        /// <summary>Invalid length error count.</summary>
        public ushort LengthErrCount
        {
            get { return _lengthErrCount; }
            set { SetProperty(ref _lengthErrCount, value); }
        }

        /// <summary>Timeout count.</summary>
        public ushort TimeoutCount
        {
            get { return _timeoutCount; }
            set { SetProperty(ref _timeoutCount, value); }
        }

        /// <summary>Received percentage.</summary>
        public double RxPercent
        {
            get { return _rxPercent; }
            set { SetProperty(ref _rxPercent, value); }
        }

        /// <summary>Transmitted percentage.</summary>
        public double TxPercent
        {
            get { return _txPercent; }
            set { SetProperty(ref _txPercent, value); }
        }

        /// <summary>CRC error percentage.</summary>
        public double CrcPercent
        {
            get { return _crcPercent; }
            set { SetProperty(ref _crcPercent, value); }
        }

        /// <summary>Invalid length error percentage.</summary>
        public double LengthErrPercent
        {
            get { return _lengthErrPercent; }
            set { SetProperty(ref _lengthErrPercent, value); }
        }

        /// <summary>Timeout percentage.</summary>
        public double TimeoutPercent
        {
            get { return _timeoutPercent; }
            set { SetProperty(ref _timeoutPercent, value); }
        }

        /// <summary>
        /// Updates the statistics based on received CommCounts data.
        /// </summary>
        /// <param name="commCounts">The CommCounts object containing the updated statistics.</param>
        private void UpdateStatistics(CommCounts commCounts)
        {
            // Counts are copied before the ratios below, because the ratios read the properties,
            // not the event payload.
            TxCount = commCounts.SentMsgCount;
            RxCount = commCounts.GoodMsgCount;
            CrcCount = commCounts.CrcMsgCount;
            TimeoutCount = commCounts.TimeoutCount;
            LengthErrCount = commCounts.InvalidMsgLengthCount;

            // A zero sent count would divide by zero and yield NaN or infinity, so every ratio is
            // reset to 0 instead.
            if (TxCount == 0)
            {
                TxPercent = 0;
                RxPercent = 0;
                CrcPercent = 0;
                TimeoutPercent = 0;
                LengthErrPercent = 0;
            }
            else
            {
                // Ratios are fractions of sent messages, not multiplied by 100: 50 good of 200
                // sent gives 0.25. TxPercent is therefore 1 whenever anything was sent.
                TxPercent = (double)TxCount / TxCount;
                // Good replies can exceed sent ones, so a ratio above 1 is possible; nothing
                // clamps it.
                RxPercent = (double)RxCount / TxCount;
                CrcPercent = (double)CrcCount / TxCount;
                TimeoutPercent = (double)TimeoutCount / TxCount;
                LengthErrPercent = (double)LengthErrCount / TxCount;
            }
        }

        /// <summary>
        /// Cleans up resources and subscriptions.
        /// </summary>
        public void Destroy()
        {
            // Disposing the token unsubscribes; it is null when no aggregator was given, hence the
            // null check.
            _token?.Dispose();
        }
    }
}
