/*
 * Backs the settings page. The connection, connection string and theme are edited in memory and
 * written to the user settings only by SaveCmd, which then applies a changed theme and publishes
 * the new connection. The update commands go through the deployment service: a check sets
 * IsUpdateAvailable, and an install reports back through handlers that feed UpdateProgress,
 * IsUpdateInstalled and UpdateError. IsActive publishes the page's name to the shell whenever the
 * page is set active.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Threading.Tasks;
using System.Windows;
using BelteTix.NIR.Core.AppDeployment;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleAppSettings.Models;
using BelteTix.NIR.Properties;
using ControlzEx.Theming;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleAppSettings.ViewModels
{
    /// <summary>
    /// The application settings page: controller connection, database, theme, and the
    /// application update.
    /// </summary>
    public class AppSettingsViewModel : BindableBase, IActiveAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IApplicationDeploymentService _deploymentService;
        /// <summary>
        /// Both fields start from the saved settings, so the page opens showing the current values;
        /// edits stay here until Save.
        /// </summary>
        private string _dbConnectionString = Settings.Default.DbConnectionString;
        private string _themeName = Settings.Default.ThemeName;
        /// <summary>
        /// Null until a check succeeds; a failed check keeps the previous value and sets
        /// UpdateError instead.
        /// </summary>
        private bool? _isUpdateAvailable;
        private int _updateProgress;
        private bool _isUpdateInstalled;
        private string _updateError;
        private bool _isActive;

        public AppSettingsViewModel(NetworkConnectionModel connection, IEventAggregator eventAggregator, IApplicationDeploymentService deploymentService)
        {
            Connection = connection;
            _eventAggregator = eventAggregator;
            _deploymentService = deploymentService;
            SaveCmd = new DelegateCommand(Save);
            // DelegateCommand takes a plain action, so the check runs as an async lambda and the
            // command returns at its first await.
            CheckForUpdateCmd = new DelegateCommand(async () => await CheckForUpdate());
            InstallUpdateCmd = new DelegateCommand(InstallUpdate);
        }

        public DelegateCommand SaveCmd { get; }
        public DelegateCommand CheckForUpdateCmd { get; }
        public DelegateCommand InstallUpdateCmd { get; }

        public NetworkConnectionModel Connection { get; }

        /// <summary>
        /// The choices the page offers for ThemeName, passed unchanged to ThemeManager.
        /// </summary>
        public string[] ThemeNames { get; } = { "Light.Velvemex", "Dark.Velvemex" };

        public string DbConnectionString
        {
            get => _dbConnectionString;
            set => SetProperty(ref _dbConnectionString, value);
        }

        public string ThemeName
        {
            get => _themeName;
            set => SetProperty(ref _themeName, value);
        }

        public bool? IsUpdateAvailable
        {
            get => _isUpdateAvailable;
            set => SetProperty(ref _isUpdateAvailable, value);
        }

        public int UpdateProgress
        {
            get => _updateProgress;
            set => SetProperty(ref _updateProgress, value);
        }

        public bool IsUpdateInstalled
        {
            get => _isUpdateInstalled;
            set => SetProperty(ref _isUpdateInstalled, value);
        }

        public string UpdateError
        {
            get => _updateError;
            set => SetProperty(ref _updateError, value);
        }

        /// <summary>
        /// Publishing the title, as each module shell does, lets the window show the settings page
        /// as current.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The changed event fires on every set, even when the value is the same, and the
                // title is published each time the page is set active.
                _isActive = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
                if (IsActive)
                {
                    _eventAggregator.GetEvent<NewModuleShownEvent>().Publish("Settings");
                }
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Writes the settings; the App rebuilds its database session on a new connection string
        /// and saves the theme when it changes. The rabbit controllers take the new connection
        /// from the published event.
        /// </summary>
        private void Save()
        {
            // The HostName property is stored in the Hostname setting; the settings are saved
            // before the theme and the connection are acted on.
            Settings.Default.Hostname = Connection.HostName;
            Settings.Default.TcpipTimeout = Connection.TcpipTimeout;
            Settings.Default.IsDemoMode = Connection.IsDemoMode;
            Settings.Default.DbConnectionString = DbConnectionString;
            Settings.Default.Save();
            // Settings.Default.ThemeName is not written here, so it still holds the previous
            // theme; choosing the theme already in use changes nothing.
            if (ThemeName != Settings.Default.ThemeName)
            {
                ChangeTheme();
            }

            _eventAggregator.GetEvent<ControllerConnectionChangedEvent>().Publish(
                new ControllerConnectionChangedEvent.ConnectionSettings(Connection.HostName, Connection.TcpipTimeout, Connection.IsDemoMode));
        }

        private void ChangeTheme() => ThemeManager.Current.ChangeTheme(Application.Current, ThemeName, false);

        private async Task CheckForUpdate()
        {
            // Clears an old message so that only this check's failure is shown.
            UpdateError = null;
            try
            {
                IsUpdateAvailable = await _deploymentService.IsUpdateAvailable();
            }
            catch (ApplicationUpgradeException ex)
            {
                // Only ApplicationUpgradeException becomes UpdateError, and its message is what
                // the page shows.
                UpdateError = ex.Message;
            }
        }

        /// <summary>
        /// Starts the update; its progress and result arrive through the deployment service's
        /// events, subscribed once the update has started (a deployment that cannot update
        /// throws first) and only once however often it is started.
        /// </summary>
        private void InstallUpdate()
        {
            UpdateError = null;
            try
            {
                _deploymentService.UpgradeApplicationAsync();
                _deploymentService.UpdateProgressChanged -= OnUpdateProgressChanged;
                _deploymentService.UpdateProgressChanged += OnUpdateProgressChanged;
                _deploymentService.UpdateCompleted -= OnUpdateCompleted;
                _deploymentService.UpdateCompleted += OnUpdateCompleted;
            }
            catch (ApplicationUpgradeException ex)
            {
                UpdateError = ex.Message;
            }
        }

        /// <summary>
        /// ProgressPercentage runs from 0 to 100.
        /// </summary>
        private void OnUpdateProgressChanged(object sender, DeploymentProgressChangedEventArgs e) => UpdateProgress = e.ProgressPercentage;

        private void OnUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // IsUpdateInstalled is true only when the update ended without an error and was not
            // cancelled; a cancelled run leaves it false and clears UpdateError.
            IsUpdateInstalled = e.Error == null && !e.Cancelled;
            UpdateError = e.Error?.Message;
        }
    }
}
