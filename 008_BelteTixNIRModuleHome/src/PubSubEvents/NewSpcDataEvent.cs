/*
 * Prism pub-sub event whose payload carries an SpcDataActual together with a ProductData.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.PubSubEvents
{
    public class NewSpcDataEvent : PubSubEvent<SpcDataArgs>
    {
    }

    public class SpcDataArgs
    {
        /// <summary>
        /// Both values are stored as given, without null checks.
        /// </summary>
        public SpcDataArgs(SpcDataActual spcDataActual, ProductData productData)
        {
            SpcDataActual = spcDataActual;
            ProductData = productData;
        }

        public SpcDataActual SpcDataActual { get; }

        public ProductData ProductData { get; }
    }
}
