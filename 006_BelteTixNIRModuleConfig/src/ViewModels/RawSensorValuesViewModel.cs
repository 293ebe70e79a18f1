/*
 * Shows the latest raw sensor readings by subscribing to NewSpcDataEvent at construction and
 * copying values from each event into bindable properties. Destroy disposes the subscription
 * token.
 */
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class RawSensorValuesViewModel : BindableBase, IDestructible
    {
        private readonly SubscriptionToken _token;
        private int _lopValue;
        private uint _cal1Value;
        private uint _cal2Value;

        public RawSensorValuesViewModel(IEventAggregator eventAggregator)
        {
            // With a null aggregator nothing is subscribed and the token stays null, which Destroy
            // handles.
            _token = eventAggregator?.GetEvent<NewSpcDataEvent>().Subscribe(UpdateModel);
        }

        public int LopValue
        {
            get => _lopValue;
            set => SetProperty(ref _lopValue, value);
        }

        public uint Cal1Value
        {
            get => _cal1Value;
            set => SetProperty(ref _cal1Value, value);
        }

        public uint Cal2Value
        {
            get => _cal2Value;
            set => SetProperty(ref _cal2Value, value);
        }

        private void UpdateModel(SpcDataArgs spcDataArgs)
        {
            // CalFilter picks whether LopValue comes from the M1 or the M2 process values; the two
            // calibration values are always taken from both.
            var measuredValues = spcDataArgs.ProductData.CalFilter == (byte)CalFilterMode.M1 ? spcDataArgs.SpcDataActual.ProcessValuesM1 : spcDataArgs.SpcDataActual.ProcessValuesM2;
            LopValue = measuredValues.LastLopValue;
            Cal1Value = spcDataArgs.SpcDataActual.ProcessValuesM1.LastRawValue;
            Cal2Value = spcDataArgs.SpcDataActual.ProcessValuesM2.LastRawValue;
        }

        public void Destroy()
        {
            _token?.Dispose();
        }
    }
}
