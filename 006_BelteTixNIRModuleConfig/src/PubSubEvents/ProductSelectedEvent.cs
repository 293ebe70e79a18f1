/*
 * Prism pub-sub event that publishes the selected ProductData directly, with no wrapper.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleConfig.PubSubEvents
{
    public class ProductSelectedEvent : PubSubEvent<ProductData>
    {
    }
}
