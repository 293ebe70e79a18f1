using Prism.Events;

namespace BelteTix.WpfUserControls.ViewModels
{
    /// <summary>
    /// ViewModel for horizontal communication statistics display.
    /// Inherits from <see cref="CommStatisticsViewModelBase"/> and uses EventAggregator for pub/sub event handling.
    /// </summary>
    public class CommStatisticsHorzViewModel : CommStatisticsViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommStatisticsHorzViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">Prism event aggregator for subscribing to events.</param>
        public CommStatisticsHorzViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }
    }
}
