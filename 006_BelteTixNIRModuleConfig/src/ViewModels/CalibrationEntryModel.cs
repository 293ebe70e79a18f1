/*
 * Presents one row of a product's calibration table as a bindable entry: each instance reads and
 * writes the SensorValues and EngScaleValue arrays of a shared ProductData at a fixed index, so
 * edits land directly in that product.
 */
using BelteTix.NIR.Controller.Common;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class CalibrationEntryModel : BindableBase
    {
        private readonly ProductData _productData;
        private readonly int _index;

        public CalibrationEntryModel(ProductData productData, int index)
        {
            _productData = productData;
            _index = index;
        }

        /// <summary>
        /// One-based row number for display; index 0 shows as row 1.
        /// </summary>
        public int DisplayIndex { get { return _index + 1; } }

        public double RawValue
        {
            get
            {
                return _productData.SensorValues[_index];
            }
            set
            {
                _productData.SensorValues[_index] = value;
            }
        }

        public double ScaledValue
        {
            get
            {
                return _productData.EngScaleValue[_index];
            }
            set
            {
                _productData.EngScaleValue[_index] = value;
            }
        }
    }
}
