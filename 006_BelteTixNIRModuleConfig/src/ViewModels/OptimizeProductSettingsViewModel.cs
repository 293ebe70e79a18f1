using System.Windows;
using System;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using Prism;
using Prism.Events;
using Prism.Navigation;
using BelteTix.NIR.Controller.Common;
using MvvmValidation;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// Edits the running product's settings in place, publishes each user change, and flags fields
    /// that differ from the copy taken at the last full reset.
    /// </summary>
    public class OptimizeProductSettingsViewModel : ValidatableViewModelBase, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        // the default ProductData object
        private ProductData _currentProduct = ProductData.InvalidProduct;
        /// <summary>
        /// Baseline for the validation rules; each rule fails while its field differs from this
        /// copy, so a failing rule marks a changed value.
        /// </summary>
        private ProductData _clonedProduct = ProductData.InvalidProduct;
       
        #region data fields

        private double _runningAvgTimespan;
        private double _minScaledValue;
        private double _maxScaledValue;
        private ushort _lopHighSetpoint;
        private ushort _lopLowSetpoint;
        private double _highHighSetpoint;
        private double _highSetpoint;
        private double _lowLowSetpoint;
        private double _lowSetpoint;

        private bool _enableHighHighAlarm;
        private bool _enableHighAlarm;
        private bool _enableLowAlarm;
        private bool _enableLowLowAlarm;
        private bool _enableLopAlarm;

        /// <summary>
        /// True only while a payload's fields are being copied in, which suppresses per-property
        /// validation and republishing.
        /// </summary>
        private bool _payloadResetAllFields;
        private SubscriptionToken _token;
        #endregion

        #region constructor and initialization
        public OptimizeProductSettingsViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            // Subscribes to the same event this class publishes; the handler ignores payloads this
            // instance sent.
            _token = _eventAggregator.GetEvent<NewProductRunningEvent>().Subscribe(UpdateViewModel, ThreadOption.UIThread);
            ConfigureValidationRules();
        }
        #endregion

        #region properties that define the View Model
        /// <summary>
        /// The current product (ProductData) being used for gauge 
        /// </summary>
        public ProductData CurrentProduct
        {
            get => _currentProduct;
            set => SetProperty(ref _currentProduct, value);
        }

        /// <summary>
        /// The time interval (in seconds) to be used for computing the running average.
        /// All data within this timespan is used for the filter. 
        /// </summary>
        public double RunningAvgTimespan
        {
            get => _runningAvgTimespan;
            set => SetProperty(ref _runningAvgTimespan, value, () => SetValue(nameof(RunningAvgTimespan),
                value));
        }

        /// <summary>
        ///     The minimum value used on the gauge.
        /// </summary>
        public double MinScaledValue
        {
            get => _minScaledValue;
            set => SetProperty(ref _minScaledValue, value, () => SetValue(nameof(MinScaledValue), value));
        }

        /// <summary>
        ///     The maximum value used on the gauge.
        /// </summary>
        public double MaxScaledValue
        {
            get => _maxScaledValue;
            set => SetProperty(ref _maxScaledValue, value, () => SetValue(nameof(MaxScaledValue), value));
        }

        public ushort LopHighSetpoint
        {
            get => _lopHighSetpoint;
            set => SetProperty(ref _lopHighSetpoint, value, () => SetValue(nameof(LopHighSetpoint), value));
        }

        public ushort LopLowSetpoint
        {
            get => _lopLowSetpoint;
            set => SetProperty(ref _lopLowSetpoint, value, () => SetValue(nameof(LopLowSetpoint), value));
        }
        /// <summary>
        ///     The very high value where a high high alarm is issued.
        /// </summary>
        public double HighHighSetpoint
        {
            get => _highHighSetpoint;
            set => SetProperty(ref _highHighSetpoint, value, () => SetValue(nameof(HighHighSetpoint), value));
        }

        /// <summary>
        ///     The high value where a high alarm is issued.
        /// </summary>
        public double HighSetpoint
        {
            get => _highSetpoint;
            set => SetProperty(ref _highSetpoint, value, () => SetValue(nameof(HighSetpoint), value));
        }

        /// <summary>
        /// The low setpoint.
        /// </summary>
        public double LowSetpoint
        {
            get => _lowSetpoint;
            set => SetProperty(ref _lowSetpoint, value, () => SetValue(nameof(LowSetpoint), value));
        }

        /// <summary>
        ///     The very low value where a low low alarm is issued.
        /// </summary>
        public double LowLowSetpoint
        {
            get => _lowLowSetpoint;
            set => SetProperty(ref _lowLowSetpoint, value, () => SetValue(nameof(LowLowSetpoint), value));
        }

        

        #endregion

        #region alarm setpoint properties
        /// <summary>
        /// Gets or sets a value indicating whether [enable high high alarm].
        /// </summary>
        /// <value><c>true</c> if [enable high high alarm]; otherwise, <c>false</c>.</value>
        public bool EnableHighHighAlarm
        {
            get => _enableHighHighAlarm;
            set => SetProperty(ref _enableHighHighAlarm, value, () => SetValue(nameof(EnableHighHighAlarm),value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable high alarm].
        /// </summary>
        /// <value><c>true</c> if [enable high alarm]; otherwise, <c>false</c>.</value>
        public bool EnableHighAlarm
        {
            get => _enableHighAlarm;
            set => SetProperty(ref _enableHighAlarm, value, () => SetValue(nameof(EnableHighAlarm), value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable low alarm].
        /// </summary>
        /// <value><c>true</c> if [enable low alarm]; otherwise, <c>false</c>.</value>
        public bool EnableLowAlarm
        {
            get => _enableLowAlarm;
            set => SetProperty(ref _enableLowAlarm, value, () => SetValue(nameof(EnableLowAlarm), value));
        }
        /// <summary>
        /// Gets or sets a value indicating whether [enable low low alarm].
        /// </summary>
        /// <value><c>true</c> if [enable low low alarm]; otherwise, <c>false</c>.</value>
        public bool EnableLowLowAlarm
        {
            get => _enableLowLowAlarm;
            set => SetProperty(ref _enableLowLowAlarm, value, () => SetValue(nameof(EnableLowLowAlarm), value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable lop alarm].
        /// </summary>
        /// <value><c>true</c> if [enable lop alarm]; otherwise, <c>false</c>.</value>
        public bool EnableLopAlarm
        {
            get => _enableLopAlarm;
            set => SetProperty(ref _enableLopAlarm, value, () => SetValue(nameof(EnableLopAlarm), value));
        }
        #endregion
        
        #region private property updaters
        /// <summary>
        /// Order matters: the baseline is cloned before the properties are assigned, so a reset
        /// ends with every field equal to its original.
        /// </summary>
        private void UpdateViewModel(ProductChangedPayload payload)
        {
            // prevent publish loop
            if (payload.Publisher.Equals(this)) return;
            // Copy product when ResetAllFields is called
            _payloadResetAllFields = payload.ResetAllFields;
            // Without a reset flag the baseline is kept, so values pushed by other publishers show
            // as changed.
            if(_payloadResetAllFields)
                _clonedProduct = Core.Helpers.Copy.DeepClone(payload.Product);
            // Set the Model values
            CurrentProduct = payload.Product;
            // Do not enable fields if ProductData is null
            if (CurrentProduct == null) return;
            // Each assignment raises SetValue only when the value differs from the current one,
            // writing it back into CurrentProduct; it publishes only when this is not a reset.
            RunningAvgTimespan = CurrentProduct.RunningAvgTimespan;
            MinScaledValue = CurrentProduct.MinScaledValue;
            MaxScaledValue = CurrentProduct.MaxScaledValue;
            LopLowSetpoint = CurrentProduct.LopLowSetpoint;
            LopHighSetpoint = CurrentProduct.LopHighSetpoint;
            HighHighSetpoint = CurrentProduct.HighHighSetpoint;
            HighSetpoint = CurrentProduct.HighSetpoint;
            LowSetpoint = CurrentProduct.LowSetpoint;
            LowLowSetpoint = CurrentProduct.LowLowSetpoint;
            EnableLopAlarm = CurrentProduct.EnableLopAlarm;
            EnableHighHighAlarm = CurrentProduct.EnableHighHighAlarm;
            EnableHighAlarm = CurrentProduct.EnableHighAlarm;
            EnableLowAlarm = CurrentProduct.EnableLowAlarm;
            EnableLowLowAlarm = CurrentProduct.EnableLowLowAlarm;

            // One pass validates every field after the bulk load, in place of the per-field checks
            // that were skipped.
            Validator.ValidateAll();
            _payloadResetAllFields = false;
        }

        /// <summary>
        /// Reflects the property name onto ProductData, so every property routed here must exist
        /// there under the same name and type; otherwise the write is silently skipped.
        /// </summary>
        private void SetValue(string propertyName, object value)
        {
            // translate to ProductData type
            var info = typeof(ProductData).GetProperty(propertyName);
            // set the CurrentProduct property to the new value
            info?.SetValue(CurrentProduct, value);
            // do not publish if ResetAllFields is true
            if(_payloadResetAllFields) return;
            // Outside a reset, every change is validated and published as a partial update, with
            // ResetAllFields false and this instance as publisher.
            Validator.ValidateCaller(propertyName);
            // publish the event
             _eventAggregator.GetEvent<NewProductRunningEvent>()
                         .Publish(new ProductChangedPayload(CurrentProduct, this, false));
        }
        #endregion

        #region validation rules
        /// <summary>
        /// Configures the validation rules.
        /// </summary>
        private void ConfigureValidationRules()
        {

            // When no baseline exists, the lifted comparison to null is false, so each rule fails.
            Validator.AddRule(nameof(HighHighSetpoint), () =>
                RuleResult.Assert(HighHighSetpoint == _clonedProduct?.HighHighSetpoint,
                    $"Original value {_clonedProduct?.HighHighSetpoint}"));
            Validator.AddRule(nameof(HighSetpoint), () =>
                RuleResult.Assert(HighSetpoint == _clonedProduct?.HighSetpoint,
                    $"Original value {_clonedProduct?.HighSetpoint}"));
            Validator.AddRule(nameof(LowSetpoint), () =>
                RuleResult.Assert(LowSetpoint == _clonedProduct?.LowSetpoint,
                    $"Original value {_clonedProduct?.LowSetpoint}"));
            Validator.AddRule(nameof(LowLowSetpoint), () =>
                RuleResult.Assert(LowLowSetpoint == _clonedProduct?.LowLowSetpoint,
                    $"Original value {_clonedProduct?.LowLowSetpoint}"));
            Validator.AddRule(nameof(MinScaledValue), () =>
                RuleResult.Assert(MinScaledValue == _clonedProduct?.MinScaledValue,
                    $"Original value {_clonedProduct?.MinScaledValue}"));
            Validator.AddRule(nameof(MaxScaledValue), () =>
                RuleResult.Assert(MaxScaledValue == _clonedProduct?.MaxScaledValue,
                    $"Original value {_clonedProduct?.MaxScaledValue}"));
            // The averaging time is compared with a 0.001 tolerance; the others use exact
            // equality. With a null baseline the cast of the lifted null result throws.
            Validator.AddRule(nameof(RunningAvgTimespan), () =>
                RuleResult.Assert(Math.Abs((double)(RunningAvgTimespan - _clonedProduct?.RunningAvgTimespan)) < .001,
                    $"Original value {_clonedProduct?.RunningAvgTimespan:N3}"
                ));
            Validator.AddRule(nameof(LopLowSetpoint), () =>
                RuleResult.Assert(LopLowSetpoint == _clonedProduct?.LopLowSetpoint,
                    $"Original value {_clonedProduct?.LopLowSetpoint}"));
            Validator.AddRule(nameof(LopHighSetpoint), () =>
                RuleResult.Assert(LopHighSetpoint == _clonedProduct?.LopHighSetpoint,
                    $"Original value {_clonedProduct?.LopHighSetpoint}"));
            Validator.AddRule(nameof(EnableHighHighAlarm), () =>
                RuleResult.Assert(EnableHighHighAlarm == _clonedProduct?.EnableHighHighAlarm, "Changed"));
            Validator.AddRule(nameof(EnableHighAlarm), () =>
                RuleResult.Assert(EnableHighAlarm == _clonedProduct?.EnableHighAlarm, "Changed"));
            Validator.AddRule(nameof(EnableLowAlarm), () =>
                RuleResult.Assert(EnableLowAlarm == _clonedProduct?.EnableLowAlarm, "Changed"));
            Validator.AddRule(nameof(EnableLowLowAlarm), () =>
                RuleResult.Assert(EnableLowLowAlarm == _clonedProduct?.EnableLowLowAlarm, "Changed"));
            Validator.AddRule(nameof(EnableLopAlarm), () =>
                RuleResult.Assert(EnableLopAlarm == _clonedProduct?.EnableLopAlarm, "Changed"));

        }
        #endregion

        #region destructors
        /// <summary>
        /// Removes the event subscription so the aggregator no longer calls into this instance.
        /// </summary>
        public void Destroy()
        {
            _token?.Dispose();
        }
        #endregion
    }

    
}
