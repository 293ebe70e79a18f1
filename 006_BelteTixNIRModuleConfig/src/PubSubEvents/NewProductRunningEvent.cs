/*
 * Prism pub-sub event carrying a product, the object that published it, and a ResetAllFields flag.
 * The flag defaults to false when the constructor is called without it.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleConfig.PubSubEvents
{
    public class NewProductRunningEvent : PubSubEvent<ProductChangedPayload>
    {
    }

    public class ProductChangedPayload
    {
        public ProductChangedPayload(ProductData product, object publisher, bool resetAllFields = false)
        {
            Product = product;
            Publisher = publisher;
            ResetAllFields = resetAllFields;
        }

        public bool ResetAllFields { get; set; }
        public ProductData Product { get; set; }

        public object Publisher { get; set; }
    }
}
