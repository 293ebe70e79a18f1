/*
 * Runs ProductListViewModel's copy, paste, clear, export and import commands on two products and
 * checks that data moves between slots while the target keeps its own index and its change flag
 * follows the edits.
 */
using System.Collections.Generic;
using System.IO;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.Models;
using BelteTix.NIR.ModuleConfig.ViewModels;
using Xunit;

namespace BelteTix.NIR.Tests.Config
{
    /// <summary>
    /// The product list's commands on the selected product, as the products page runs them.
    /// </summary>
    public class ProductListTests
    {
        private readonly ProductListViewModel _list = new ProductListViewModel();
        private readonly ProductModel _first = new ProductModel(new ProductData { Index = 0, ProductLabel = "Oats" });
        private readonly ProductModel _fourth;

        public ProductListTests()
        {
            // Wheat fills every field the tests compare; 0.1 + 0.2 is not exactly 0.3, so the
            // export test shows the value passes through the file without rounding.
            var wheat = new ProductData { Index = 3, ProductLabel = "Wheat", UnitOfMeasureLabel = "%", MaxScaledValue = 0.1 + 0.2, SampleRate = 0.5, SensorMode = ProductData.SensorCompositeMode.Minimum, HostStatusByte1 = new HostStatusByte1 { IsOnline = true } };
            wheat.SensorValues[2] = 1.25;
            _fourth = new ProductModel(wheat);
            _list.FillProductList(new List<ProductModel> { _first, _fourth });
        }

        [Fact]
        public void CopyPasteAndClearKeepTheSelectedSlot()
        {
            // Copy is disabled until a product is selected.
            Assert.False(_list.CopyProductCmd.CanExecute());
            _list.SelectedProduct = _fourth;
            _list.CopyProductCmd.Execute();
            _list.SelectedProduct = _first;
            _list.PasteProductCmd.Execute();

            // Paste takes Wheat's label and sensor values but leaves the target's index at 0, not
            // Wheat's 3.
            Assert.Equal((0, "Wheat", 1.25), (_first.ProductData.Index, _first.ProductData.ProductLabel, _first.ProductData.SensorValues[2]));
            Assert.True(_first.IsChanged);

            // Clear empties the label yet also keeps index 0; ProductSaved then resets the change
            // flag.
            _list.ClearProductCmd.Execute();
            Assert.Equal((0, ""), (_first.ProductData.Index, _first.ProductData.ProductLabel));
            _first.ProductSaved();
            Assert.False(_first.IsChanged);
            _list.SelectedProduct = null;
            // With no selection, paste is disabled even though a product was copied.
            Assert.False(_list.PasteProductCmd.CanExecute());
        }

        [Fact]
        public void ExportedProductImportsIntoAnotherSlot()
        {
            var file = Path.GetTempFileName();
            try
            {
                _list.SelectedProduct = _fourth;
                _list.ExportProductCmd.Execute(file);
                _list.SelectedProduct = _first;
                ProductModel shown = null;
                _list.SelectedProductChanged += (s, model) => shown = model;
                // Importing into the selected slot raises SelectedProductChanged with that same
                // model, which the Assert.Same check below relies on.
                _list.ImportProductCmd.Execute(file);

                var imported = _first.ProductData;
                Assert.Same(_first, shown);
                Assert.Equal(("Wheat", "%", 0.1 + 0.2, 0.5, ProductData.SensorCompositeMode.Minimum, 1.25, true),
                    (imported.ProductLabel, imported.UnitOfMeasureLabel, imported.MaxScaledValue, imported.SampleRate, imported.SensorMode, imported.SensorValues[2], imported.HostStatusByte1.IsOnline));
                Assert.True(_first.IsChanged);

                // A file holding only an empty Data element is imported without effect: the
                // product keeps the very ProductData object it had.
                File.WriteAllText(file, "<Data />");
                _list.ImportProductCmd.Execute(file);
                Assert.Same(imported, _first.ProductData);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
