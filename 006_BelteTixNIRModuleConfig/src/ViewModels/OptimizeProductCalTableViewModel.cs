/*
 * Shows the running product's ten calibration points as editable raw and scaled pairs, and
 * rebuilds the list on the UI thread each time a NewProductRunningEvent arrives. Each entry writes
 * edits straight into the product's arrays and publishes the same event with itself as publisher.
 * UpdateProperties ignores those payloads, so an edit does not rebuild the list under the user.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using Prism.Events;
using Prism.Navigation;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// Displays current product calibration entries (raw and scaled) that can be manually edited.
    /// </summary>
    public class OptimizeProductCalTableViewModel : ValidatableViewModelBase, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _token;
        private ProductData _currentProduct = ProductData.InvalidProduct;

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimizeProductCalTableViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator"> Pub sub event. </param>
        public OptimizeProductCalTableViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new System.ArgumentNullException(nameof(eventAggregator));
            // The subscription lasts until Destroy disposes its token.
            _token = _eventAggregator.GetEvent<NewProductRunningEvent>()
                .Subscribe(UpdateProperties, ThreadOption.UIThread);
        }

        /// <summary>
        /// Calibration entries that can be manually edited.
        /// </summary>
        public ObservableCollection<CalibrationValueModel> CalibrationEntries { get; set; } =
            new ObservableCollection<CalibrationValueModel>();

        /// <inheritdoc cref="INirControllerContext.CurrentRunningProduct"/>
        public ProductData CurrentProduct
        {
            get => _currentProduct;
            set => SetProperty(ref _currentProduct, value);
        }

        private void UpdateProperties(ProductChangedPayload payload)
        {
            if (payload.Publisher.Equals(this) || CalibrationEntries.Any(x => payload.Publisher.Equals(x)))
            {
                return;
            }

            CurrentProduct = payload.Product;
            // A null product clears CurrentProduct but leaves the previous entries in place.
            if (CurrentProduct == null)
            {
                return;
            }

            FillCalibrationEntries();
            Validator.ValidateAll();
        }

        private void FillCalibrationEntries()
        {
            CalibrationEntries.Clear();

            //// Wrap product calibration data
            var calEntries = new List<CalibrationValueModel>(10);
            for (var i = 0; i < 10; i++)
            {
                // Each entry captures the product's current values as its originals when created,
                // so its validation flags later edits against this snapshot.
                calEntries.Add(new CalibrationValueModel(CurrentProduct, i, _eventAggregator));
            }

            // Points with a non-zero raw value come first, then the zero ones, each group in index
            // order; e.g. raw values 0, 3, 0, 7 at indexes 0 to 3 display as points 2 and 4, then
            // 1, 3 and any later zeros, with DisplayIndex still showing index + 1.
            var nonZeroEntries = calEntries.Where(x => x.RawValue != 0d).ToArray();
            var zeroEntries = calEntries.Except(nonZeroEntries).ToArray();
            CalibrationEntries.AddRange(nonZeroEntries);
            CalibrationEntries.AddRange(zeroEntries);
            RaisePropertyChanged(nameof(CalibrationEntries));
        }

        /// <inheritdoc />
        public void Destroy()
        {
            // Unsubscribes so the destroyed view model stops receiving product events.
            _token?.Dispose();
        }
    }
}
