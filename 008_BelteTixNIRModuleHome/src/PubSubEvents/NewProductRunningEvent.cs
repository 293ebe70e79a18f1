using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.PubSubEvents
{
    public class NewProductRunningEvent : PubSubEvent<ProductChangedPayload>
    {
    }

    /// <summary>
    /// Carries the product that is now running and the object that published it. With
    /// changedByUser the charts take this product as their new baseline.
    /// </summary>
    public class ProductChangedPayload
    {
        public ProductChangedPayload(ProductData product, object publisher, bool changedByUser)
        {
            Product = product;
            Publisher = publisher;
            ResetAllFields = changedByUser;
        }

        public ProductData Product { get; }

        public object Publisher { get; }

        public bool ResetAllFields { get; }
    }
}
