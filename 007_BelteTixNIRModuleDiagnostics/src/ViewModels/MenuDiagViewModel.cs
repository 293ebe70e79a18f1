/*
 * Backs the diagnostics menu: two commands navigate the main or left diagnostics region to the
 * view name given as the command parameter. Before the main region switches to IOtest or
 * StaticSummary, a yes/no dialog asks the user to enter offline mode. Navigation goes ahead only
 * on an affirmative answer.
 */
using BelteTix.NIR.ModuleDiagnostics.Localization;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class MenuDiagViewModel : BindableBase
    {
        #region Private fields

        private readonly IRegionManager _regionManager;
        private readonly IDialogCoordinator _dialogCoordinator;
        #endregion

        #region Public fields

        public DelegateCommand<string> NavigateCommandMainRegion { get; private set; }

        public DelegateCommand<string> NavigateCommandLeftRegion { get; private set; }
        #endregion

        #region Constructors
        public MenuDiagViewModel(IRegionManager regionManager, IDialogCoordinator dialogCoordinator)
        {
            _regionManager = regionManager;
            _dialogCoordinator = dialogCoordinator;

            NavigateCommandMainRegion = new DelegateCommand<string>(NavigateToMain);
            NavigateCommandLeftRegion = new DelegateCommand<string>(NavigateToLeft);
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively, so only these two strings trigger the
        /// dialog. A declined dialog or a null path navigates nowhere.
        /// </summary>
        private async void NavigateToMain(string navigatePath)
        {
            if (navigatePath == "IOtest" || navigatePath == "StaticSummary")
            {
                var continueAnswer = await ConfirmPause();
                if (!continueAnswer)
                    return;
            }
            if (navigatePath != null)
                _regionManager.RequestNavigate(DiagRegionNames.DiagMainRegion, navigatePath);
        }

        /// <summary>
        /// Any result other than Affirmative, including the negative button, counts as declining.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ConfirmPause()
        {
            var result =  await _dialogCoordinator.ShowMessageAsync(this,
                      Messages.RequestOfflineMode_Title, Messages.RequestOfflineMode,
                      MessageDialogStyle.AffirmativeAndNegative, null);
            return  result == MessageDialogResult.Affirmative;
        }

        private void NavigateToLeft(string navigatePath)
        {
            if (navigatePath != null)
                _regionManager.RequestNavigate(DiagRegionNames.DiagLeftRegion, navigatePath);
        }
        #endregion

    }
}
