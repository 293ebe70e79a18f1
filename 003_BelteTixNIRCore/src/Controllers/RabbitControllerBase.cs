/*
 * Base for controllers that react to connection changes. The constructor subscribes the derived
 * UpdateConnectionSettings to ControllerConnectionChangedEvent, so each instance receives changes
 * published after its construction.
 */
using BelteTix.NIR.Core.PubSubEvents;
using Prism.Events;

namespace BelteTix.NIR.Core.Controllers;

public abstract class RabbitControllerBase
{
    public RabbitControllerBase(IEventAggregator eventAggregator)
    {
        EventAggregator = eventAggregator;
        eventAggregator.GetEvent<ControllerConnectionChangedEvent>().Subscribe(UpdateConnectionSettings);
    }

    protected IEventAggregator EventAggregator { get; }

    protected abstract void UpdateConnectionSettings(ControllerConnectionChangedEvent.ConnectionSettings connection);
}
