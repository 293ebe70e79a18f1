using Prism.Events;

namespace BelteTix.WpfUserControls.ViewModels
{
    /// <summary>
    /// ViewModel for vertical communication statistics display.
    /// Inherits from <see cref="CommStatisticsViewModelBase"/> and uses EventAggregator for pub/sub event handling.
    /// </summary>
    public class CommStatisticsVertViewModel : CommStatisticsViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommStatisticsVertViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">Prism event aggregator for subscribing to events.</param>
        public CommStatisticsVertViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }
    }
}
