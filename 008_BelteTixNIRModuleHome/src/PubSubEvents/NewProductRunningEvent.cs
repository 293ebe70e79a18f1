using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.PubSubEvents
{
    public class NewProductRunningEvent : PubSubEvent<ProductChangedPayload>
    {
    }

    /// <summary>
    /// Carries the product that is now running and the object that published it. With
    /// resetAllFields the charts take this product as their new baseline.
    /// </summary>
    public class ProductChangedPayload
    {
        public ProductChangedPayload(ProductData product, object publisher, bool resetAllFields)
        {
            Product = product;
            Publisher = publisher;
            ResetAllFields = resetAllFields;
        }

        public ProductData Product { get; }

        public object Publisher { get; }

        public bool ResetAllFields { get; }
    }
}
