using BelteTix.NIR.Core.Controllers;
using BelteTix.NIR.Core.PubSubEvents;
using Prism.Events;
using Xunit;

namespace BelteTix.NIR.Tests.Core
{
    public class RabbitControllerBaseTests
    {
        private class Controller : RabbitControllerBase
        {
            public Controller(IEventAggregator eventAggregator) : base(eventAggregator)
            {
            }

            public ControllerConnectionChangedEvent.ConnectionSettings Received { get; private set; }

            protected override void UpdateConnectionSettings(ControllerConnectionChangedEvent.ConnectionSettings connection)
            {
                Received = connection;
            }
        }

        [Fact]
        public void ConnectionChangeReachesTheController()
        {
            var eventAggregator = new EventAggregator();
            var controller = new Controller(eventAggregator);
            var settings = new ControllerConnectionChangedEvent.ConnectionSettings("localhost", 500);

            eventAggregator.GetEvent<ControllerConnectionChangedEvent>().Publish(settings);

            Assert.Same(settings, controller.Received);
        }
    }
}
