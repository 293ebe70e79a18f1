/*
 * Shows the current run's start time and the title and value of each of three option labels, taken
 * from every NewRunInfoDataEvent. The start time is replaced on each event. A title or value is
 * replaced only when the incoming text is not blank, so a blank field keeps the previous text.
 * Destroy disposes the subscription.
 */
using BelteTix.NIR.ModuleHome.Localization;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class CurrentRunInfoViewModel : BindableBase, IDestructible
    {
        private readonly SubscriptionToken _token;
        private string _opt1Title;
        private string _opt2Title;
        private string _opt3Title;
        private string _opt1Value;
        private string _opt2Value;
        private string _opt3Value;
        private DateTime? _startDateTime;

        public CurrentRunInfoViewModel(IEventAggregator eventAggregator)
        {
            // With a null aggregator no subscription is made and _token stays null, which Destroy
            // allows for.
            _token = eventAggregator?.GetEvent<NewRunInfoDataEvent>().Subscribe(UpdateViewModel);
        }

        #region Properties & Fields
        public string Opt1Title
        {
            get { return _opt1Title; }
            set { SetProperty(ref _opt1Title, value); }
        }

        public string Opt2Title
        {
            get { return _opt2Title; }
            set { SetProperty(ref _opt2Title, value); }
        }

        public string Opt3Title
        {
            get { return _opt3Title; }
            set { SetProperty(ref _opt3Title, value); }
        }

        public string Opt1Value
        {
            get { return _opt1Value; }
            set { SetProperty(ref _opt1Value, value); }
        }

        public string Opt2Value
        {
            get { return _opt2Value; }
            set { SetProperty(ref _opt2Value, value); }
        }

        public string Opt3Value
        {
            get { return _opt3Value; }
            set { SetProperty(ref _opt3Value, value); }
        }

        public DateTime? StartDateTime
        {
            get { return _startDateTime; }
            set { SetProperty(ref _startDateTime, value); }
        }
        #endregion

        /// <summary>
        /// Unlike ChangeProductViewModel, this handler does not check the publisher, so it also
        /// takes the run info published after a save.
        /// </summary>
        private void UpdateViewModel(RunInfoChangedPayload data)
        {
            // Copied without a check, so every event replaces the shown start time.
            StartDateTime = data.RunInfo.StartDate;
            // Blank means null, empty or whitespace only; such a title leaves the earlier one on
            // screen.
            if (!string.IsNullOrWhiteSpace(data.RunInfo.OptLabel1Title)) Opt1Title = data.RunInfo.OptLabel1Title;
            if (!string.IsNullOrWhiteSpace(data.RunInfo.OptLabel2Title)) Opt2Title = data.RunInfo.OptLabel2Title;
            if (!string.IsNullOrWhiteSpace(data.RunInfo.OptLabel3Title)) Opt3Title = data.RunInfo.OptLabel3Title;
            if (!string.IsNullOrWhiteSpace(data.RunInfo.OptLabel1)) Opt1Value = data.RunInfo.OptLabel1;
            if (!string.IsNullOrWhiteSpace(data.RunInfo.OptLabel2)) Opt2Value = data.RunInfo.OptLabel2;
            if (!string.IsNullOrWhiteSpace(data.RunInfo.OptLabel3)) Opt3Value = data.RunInfo.OptLabel3;
        }

        public void Destroy()
        {
            _token?.Dispose();
        }
    }
}
