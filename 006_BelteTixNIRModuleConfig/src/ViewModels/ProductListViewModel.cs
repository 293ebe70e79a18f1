/*
 * Holds the editable product list and the selected product, and runs copy, paste, clear, export
 * and import on that selection. Each action changes the selected ProductModel's ProductData and
 * then raises an event so the owner can react; all commands need a selection, and paste also needs
 * an earlier copy. Export writes one product to an XML file under an element named from its index,
 * and import scans for those names and adopts the last product found.
 */
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.Models;
using BelteTix.NIR.ModuleConfig.Persistence;
using NLog;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ProductListViewModel : BindableBase
    {
        private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised by the SelectedProduct setter and after an import; the argument is the current
        /// selection, which may be null.
        /// </summary>
        public event EventHandler<ProductModel> SelectedProductChanged;
        public event EventHandler<ProductModel> SelectedProductCleared;
        public event EventHandler<ProductModel> SelectedProductPaste;

        public ObservableCollection<ProductModel> Products { get; set; } = new ObservableCollection<ProductModel>();
        private ProductModel _selectedProductModel;
        /// <summary>
        /// Holds a reference to the copied model, not a snapshot: paste copies whatever data that
        /// model has at paste time, so edits made after Copy are included.
        /// </summary>
        private ProductModel _copyProductModel;

        public ProductListViewModel()
        {
            // Can-execute checks depend on the selection and the copy source; the setter and the
            // clipboard actions re-raise them.
            CopyProductCmd = new DelegateCommand(CopyProduct, () => SelectedProduct != null);
            PasteProductCmd = new DelegateCommand(PasteProduct, () => _copyProductModel != null && SelectedProduct != null);
            ClearProductCmd = new DelegateCommand(ClearProduct, () => SelectedProduct != null);
            ExportProductCmd = new DelegateCommand<string>(ExportProduct, s => SelectedProduct != null);
            ImportProductCmd = new DelegateCommand<string>(ImportProduct, s => SelectedProduct != null);
        }
        #region Commands

        public DelegateCommand CopyProductCmd { get; set; }
        public DelegateCommand PasteProductCmd { get; set; }
        public DelegateCommand ClearProductCmd { get; set; }
        public DelegateCommand<string> ExportProductCmd { get; set; }
        public DelegateCommand<string> ImportProductCmd { get; set; }

        #endregion Commands

        #region Helper Methods

        /// <summary>
        /// Raises a change for Products only when the model is in the list; an unknown model is
        /// ignored.
        /// </summary>
        public void Refresh(ProductModel productModel)
        {
            int index = Products.IndexOf(productModel);
            if (index == -1)
            {
                return;
            }
            RaisePropertyChanged(nameof(Products));
        }

        #endregion Helper Methods

        public ProductModel SelectedProduct
        {
            get => _selectedProductModel;
            // No equality check: assigning the same model still re-evaluates every command and
            // raises SelectedProductChanged.
            set
            {
                _selectedProductModel = value;
                CopyProductCmd.RaiseCanExecuteChanged();
                PasteProductCmd.RaiseCanExecuteChanged();
                ClearProductCmd.RaiseCanExecuteChanged();
                ExportProductCmd.RaiseCanExecuteChanged();
                ImportProductCmd.RaiseCanExecuteChanged();
                SelectedProductChanged?.Invoke(this, _selectedProductModel);
            }
        }

        /// <summary>
        /// Replaces the contents of the existing collection rather than the collection itself, so
        /// bound views keep their reference.
        /// </summary>
        public void FillProductList(List<ProductModel> products)
        {
            Products.Clear();
            foreach (ProductModel product in products)
            {
                Products.Add(product);
            }
        }

        private void ClearProduct()
        {
            // Resets through CopyFrom on the existing ProductData object rather than assigning a
            // new one.
            SelectedProduct.ProductData.CopyFrom(new ProductData());
            CopyProductCmd.RaiseCanExecuteChanged();
            PasteProductCmd.RaiseCanExecuteChanged();
            ClearProductCmd.RaiseCanExecuteChanged();
            SelectedProductCleared?.Invoke(this, SelectedProduct);
        }

        private void PasteProduct()
        {
            // Copies the source model's current data into the selected product's existing
            // ProductData object.
            SelectedProduct.ProductData.CopyFrom(_copyProductModel.ProductData);
            CopyProductCmd.RaiseCanExecuteChanged();
            PasteProductCmd.RaiseCanExecuteChanged();
            ClearProductCmd.RaiseCanExecuteChanged();
            SelectedProductPaste?.Invoke(this, SelectedProduct);
        }

        private void CopyProduct()
        {
            _copyProductModel = SelectedProduct;
            CopyProductCmd.RaiseCanExecuteChanged();
            PasteProductCmd.RaiseCanExecuteChanged();
            ClearProductCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Writes the selected product under an element named ProductData plus its index, e.g.
        /// ProductData3 for index 3, which is the pattern ImportProduct searches for; errors are
        /// only logged.
        /// </summary>
        private void ExportProduct(string filename)
        {
            try
            {
                XmlStoreWrite xmlStore = new XmlStoreWrite();
                string elementRoot = nameof(ProductData);
                string elementName = $"{elementRoot}{SelectedProduct.ProductData.Index}";

                xmlStore.WriteToXml(SelectedProduct.ProductData, Array.Empty<string>(), elementName);
                xmlStore.XmlDataDocument.Save(filename);
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occurred exporting product data.");
            }
        }
        private void ImportProduct(string filename)
        {
            // A null or blank path does nothing.
            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }
            string elementRoot = nameof(ProductData);
            List<ProductData> datas = new List<ProductData>();
            try
            {
                // A null XmlResolver stops the document from fetching external resources such as
                // DTDs while loading.
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.Load(filename);

                XmlStoreRead xmlStore = new XmlStoreRead(doc);
                byte index = 0;
                ProductData data;
                // Looks for every name from ProductData0 to ProductData255 (the byte index wraps
                // to 0 after 255), so a file holding only ProductData3 yields that product.
                do
                {
                    string elementName = $"{elementRoot}{index}";
                    data = xmlStore.ReadFromXml<ProductData>(Array.Empty<string>(), elementName);
                    if (data != null)
                    {
                        datas.Add(data);
                    }
                    index++;
                }
                while (index != 0);

                // When several products are found, only the last one is used. If none are found,
                // the selected product keeps its data. The imported product takes the selected
                // entry's index, as a paste keeps the target's index.
                datas.ForEach(d => d.Index = SelectedProduct.ProductData.Index);
                SelectedProduct.ProductData = datas.LastOrDefault() ?? SelectedProduct.ProductData;
                // Refresh and the event let bindings and listeners pick up the replaced
                // ProductData; errors are only logged.
                SelectedProduct.Refresh();
                SelectedProductChanged?.Invoke(this, _selectedProductModel);
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occurred importing product data.");
            }

        }
    }
}
