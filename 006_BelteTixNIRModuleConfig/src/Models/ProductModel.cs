using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;
using KellermanSoftware.CompareNetObjects;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleConfig.Models
{
    /// <summary>
    /// A product of the product list: its data and whether that differs from the values it was read
    /// or last saved with.
    /// </summary>
    public class ProductModel : BindableBase
    {
        private ProductData _savedProductData;

        public ProductModel(ProductData productData)
        {
            ProductData = productData;
            _savedProductData = productData.DeepClone();
        }

        public ProductData ProductData { get; set; }

        public bool IsChanged => !new CompareLogic().Compare(_savedProductData, ProductData).AreEqual;

        /// <summary>
        /// The current values become the saved ones.
        /// </summary>
        public void ProductSaved()
        {
            _savedProductData = ProductData.DeepClone();
            Refresh();
        }

        /// <summary>
        /// Raises change notifications for values changed in place or replaced.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(ProductData));
            RaisePropertyChanged(nameof(IsChanged));
        }
    }
}
