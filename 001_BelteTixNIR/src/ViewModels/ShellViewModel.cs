using System.Collections.Generic;
using BelteTix.NIR.Core.PubSubEvents;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace BelteTix.NIR.ViewModels
{
    /// <summary>
    /// The main window: its menu switches the main region between the module pages, its title
    /// follows the page shown, and the errors the pages publish are shown to the user.
    /// </summary>
    public class ShellViewModel : BindableBase
    {
        private const string AppTitle = "NIR";
        private readonly IDialogCoordinator _dialogCoordinator;
        private string _title = AppTitle;

        public ShellViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IDialogCoordinator dialogCoordinator)
        {
            _dialogCoordinator = dialogCoordinator;
            NavigateCmd = new DelegateCommand<string>(view => regionManager.RequestNavigate(ModuleShellModule.MainRegion, view));
            eventAggregator.GetEvent<NewModuleShownEvent>().Subscribe(name => Title = $"{AppTitle} - {name}");
            eventAggregator.GetEvent<ExceptionRaisedEvent>().Subscribe(e => ShowError(e.ViewName, e.Exception.Message), ThreadOption.UIThread);
            eventAggregator.GetEvent<ModuleConfig.PubSubEvents.HistoryExceptionRaisedEvent>().Subscribe(e => ShowError(null, e.Exception.Message), ThreadOption.UIThread);
            eventAggregator.GetEvent<ModuleHome.PubSubEvents.HistoryExceptionRaisedEvent>().Subscribe(e => ShowError(null, e.Exception.Message), ThreadOption.UIThread);
        }

        /// <summary>
        /// Menu texts and the page each one shows.
        /// </summary>
        public Dictionary<string, string> MenuItems { get; } = new Dictionary<string, string>
        {
            { "Home", "HomeShell" },
            { "Configuration", "ConfigShell" },
            { "Diagnostics", "DiagShell" },
            { "Settings", "AppSettings" }
        };

        public DelegateCommand<string> NavigateCmd { get; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private void ShowError(string source, string message) => _dialogCoordinator.ShowMessageAsync(this, source ?? AppTitle, message);
    }
}
