using System;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using MvvmValidation;
using Prism.Events;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// Wrapper for a product calibration engineering value and its corresponding scaled value.
    /// </summary>
    public class CalibrationValueModel : ValidatableViewModelBase
    {
        private readonly ProductData _productData;
        private readonly int _index;
        private readonly IEventAggregator _eventAggregator;
        private double _origRawValue;
        private double _origScaledValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationValueModel"/> class.
        /// </summary>
        /// <param name="productData"> Product to be modified. </param>
        /// <param name="index"> Index of display. </param>
        /// <param name="eventAggregator"> Event aggregator. </param>
        public CalibrationValueModel(ProductData productData, int index, IEventAggregator eventAggregator)
        {
            _productData = productData;
            _index = index;
            _eventAggregator = eventAggregator;
            ConfigureValidationRules();
            Reset();
        }

        public int DisplayIndex => _index + 1;

        public double RawValue
        {
            get => _productData.SensorValues[_index];

            // Writes go straight into the shared product arrays, then a non-reset change is
            // published so the histogram updates without replacing its original product copy.
            set
            {
                _productData.SensorValues[_index] = value;
                Validator.Validate(nameof(RawValue));
                _eventAggregator.GetEvent<NewProductRunningEvent>().Publish(
                    new ProductChangedPayload(_productData, this, false));
            }
        }

        public double ScaledValue
        {
            get => _productData.EngScaleValue[_index];

            set
            {
                _productData.EngScaleValue[_index] = value;
                Validator.Validate(nameof(ScaledValue));
                _eventAggregator.GetEvent<NewProductRunningEvent>().Publish(
                    new ProductChangedPayload(_productData, this, false));
            }
        }

        /// <summary>
        /// Store the current values as the original values.
        /// </summary>
        public void Reset()
        {
            // Called from the constructor, so the values at construction become the reference for
            // the change checks.
            _origRawValue = _productData.SensorValues[_index];
            _origScaledValue = _productData.EngScaleValue[_index];
        }

        private void ConfigureValidationRules()
        {
            // Both rules fail whenever a value moves 0.001 or more from its original, which flags
            // the cell as changed and shows the original value.
            Validator.AddRule(nameof(RawValue),
                () => RuleResult.Assert(Math.Abs(RawValue - _origRawValue) < 0.001,
                    $"Original value {_origRawValue}"));

            Validator.AddRule(nameof(ScaledValue),
                () => RuleResult.Assert(Math.Abs(ScaledValue - _origScaledValue) < 0.001,
                    $"Original value {_origScaledValue}"));
        }
    }
}
