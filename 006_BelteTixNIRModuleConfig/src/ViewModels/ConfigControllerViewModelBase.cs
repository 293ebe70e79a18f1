/*
 * Base for configuration pages that edit controller data. Each derived page says whether its data
 * is unchanged (AreTheSame) and how to write it (WriteControllerData). When Prism asks to navigate
 * away from a page whose data has changed, the user is asked whether to save. Navigation then goes
 * ahead whatever the answer. Saving runs the write on a worker task and reports progress through
 * ButtonState.
 */
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Regions;
using System.Threading.Tasks;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.Localization;
using NLog;
using System;
using static BelteTix.WpfUserControls.Helpers.ButtonHelper;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public abstract class ConfigControllerViewModelBase : ValidatableViewModelBase, IConfirmNavigationRequest
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IDialogCoordinator _dialogCoordinator;
        private SaveButtonState _buttonState;

        protected abstract bool AreTheSame();
        protected abstract void WriteControllerData();

        public ConfigControllerViewModelBase(IDialogCoordinator dialogCoordinator)
        {
            _dialogCoordinator = dialogCoordinator ?? throw new ArgumentNullException(nameof(dialogCoordinator));
            UpdateControllerCmd = new DelegateCommand(SaveChanges);
        }

        public SaveButtonState ButtonState
        {
            get => _buttonState;
            set => SetProperty(ref _buttonState, value);
        }

        public DelegateCommand UpdateControllerCmd { get; private set; }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The same view model instance is reused every time this view is navigated to.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The callback is given true on both paths, so leaving the page is never blocked; the
        /// dialog only decides whether to save first.
        /// </summary>
        public async void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            if (AreTheSame())
            {
                continuationCallback(true);
                return;
            }

            // ConfirmSave starts SaveChanges but cannot await it, because it is async void, so
            // navigation can continue before the write has finished.
            await ConfirmSave();
            continuationCallback(true);
        }

        private async void SaveChanges()
        {
            ButtonState = SaveButtonState.InProcess;
            // The write runs off the UI thread so the button can show progress; an exception the
            // page's write lets through is logged, Success is not set and the button goes back to
            // its first state.
            try
            {
                await Task.Factory.StartNew(WriteControllerData);
                ButtonState = SaveButtonState.Success;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to write controller data.");
                ButtonState = SaveButtonState.Disabled;
            }
        }

        private async Task ConfirmSave()
        {
            var result = await _dialogCoordinator.ShowMessageAsync(this,
                Messages.ConfigUnsavedChangesTitle,
                Messages.ConfigConfirmSaveMsg, MessageDialogStyle.AffirmativeAndNegative);
            // A negative answer or a closed dialog leaves the changes unsaved.
            if (result != MessageDialogResult.Affirmative) return;

            SaveChanges();
        }
    }
}
