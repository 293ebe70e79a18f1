using BelteTix.NIR.Core;
using BelteTix.NIR.Core.AppDeployment;
using BelteTix.NIR.Core.Logs;
using BelteTix.NIR.Core.PubSubEvents;
using static BelteTix.NIR.Core.PubSubEvents.DatabaseConnectionChangedEvent;
using BelteTix.NIR.Core.RegionBehaviors;
using BelteTix.NIR.Controller;
using BelteTix.NIR.DemoController;
using BelteTix.NIR.Database;
using BelteTix.NIR.ModuleAppSettings;
using BelteTix.NIR.ModuleAppSettings.Models;
using BelteTix.NIR.ModuleConfig;
using BelteTix.NIR.ModuleDiagnostics;
using BelteTix.NIR.ModuleHome;
using BelteTix.NIR.Service;
using BelteTix.NIR.Properties;
using BelteTix.NIR.Views;
using BelteTix.FlyoutManager.Interfaces;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Controller.Audit;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.History.Migrations;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NHibernate;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using Prism.Modularity;
using Prism.Regions.Behaviors;
using Unity;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ControlzEx.Theming;
using NLog;
using Prism.Unity;

namespace BelteTix.NIR
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private ISessionFactory _sessionFactory;

        public App()
        {
            Log.Debug("Prism App Created.");

            // Event Handlers
            Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
            // Subscribed in the constructor, so connection string changes made during startup are
            // also seen.
            Settings.Default.PropertyChanged += Default_PropertyChanged;

            // Subscribed before InitializeShell applies the saved theme, so that first ChangeTheme
            // also saves the theme name.
            ThemeManager.Current.ThemeChanged += ThemeManager_IsThemeChanged;
        }

        /// <summary>
        /// Respond if a value of the Application settings has been changed.
        /// If the value is the Database Connection String, then recreate the DB Session Factory.
        /// </summary>
        /// <param name="sender">Source of the Changed Event.</param>
        /// <param name="e">Parameter containing the SettingNameChanged just updating.</param>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DbConnectionString")
            {
                var stringValue = Settings.Default[e.PropertyName].ToString();
                // An empty string keeps the cached factory, because BuildSessionFactory would
                // throw on an empty string. The SQL log target is still switched to the new value.
                if (!String.IsNullOrWhiteSpace(stringValue))
                {
                    // recreate the session factory
                    _sessionFactory = null;
                }

                SqlLogHelper.ChangeDbTarget(stringValue);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Error(e.Exception, "Unexpected error occurred.");
            // Marking the exception handled keeps the application running after any unhandled
            // exception on the UI thread. The only trace is this log entry.
            e.Handled = true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Log.Debug("Prism App OnStartup.");

            // Reading any user setting from a corrupted user config throws, so the file must be
            // restored before any setting is read below.
            CheckValidSettingsFile();
            CheckUpgradeSettings();

            // Configure SQL Logging Target
            SqlLogHelper.AddDbTarget(Settings.Default.DbConnectionString);

            // Configure the custom layout renderer for command methods
            MethodCallLogHelper.AddTarget(LogLevel.Info, typeof(Shell).AssemblyQualifiedName, "LogMethod");

            // Log application start
            Log.LogInfoWithClassification(LogClassification.Security, "Starting NIR application.");

            // The schema check and upgrade run on a pool thread, and start-up waits for them, so the
            // shell and modules open sessions only on the upgraded schema. If the check itself
            // fails, the migrator logs the error and it counts as nothing to migrate.
            Task.Run(() =>
            {
                // Verify/Upgrade schema has been upgraded to latest version
                bool hasMigrations = false;
                try
                {
                    hasMigrations = HistoryMigrator.HasMigrationsToApply(Settings.Default.DbConnectionString);
                }
                catch (HistoryMigrationException)
                {
                }

                if (!hasMigrations)
                {
                    return;
                }

                try
                {
                    if (hasMigrations)
                    {
                        HistoryMigrator.MigrateToLatestVersion(Settings.Default.DbConnectionString);
                    }

                    Log.LogInfoWithClassification(LogClassification.Security, "Migrated database to a newer version.");

                }
                catch (HistoryMigrationException)
                {
                    // A failed upgrade is only logged and the application keeps running on the
                    // existing schema.
                    Log.LogWarnWithClassification(LogClassification.Security, "There was a problem upgrading the database to a newer version.  The user may not have rights to perform the upgrade.");
                }
            }).Wait();

            // Called after the migration task has finished.
            base.OnStartup(e);
        }

        protected override void InitializeShell(Window shell)
        {
            Log.Debug("Prism App Initialize Shell.");
            base.InitializeShell(shell);

            try
            {
                var libraryTheme1 = new Uri("../Themes/Light.Velvemex.xaml", UriKind.Relative);
                var libraryTheme2 = new Uri("../Themes/Dark.Velvemex.xaml", UriKind.Relative);

                var theme1 = new Theme(new LibraryTheme(libraryTheme1, null));
                var theme2 = new Theme(new LibraryTheme(libraryTheme2, null));
                ThemeManager.Current.AddTheme(theme1);
                ThemeManager.Current.AddTheme(theme2);

                Log.Debug("Theme set to {0}", Settings.Default.ThemeName);
                ThemeManager.Current.ChangeTheme(Current, Settings.Default.ThemeName, false);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Unable to set the application theme.");
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The stop entry is written after Prism's own exit handling.
            base.OnExit(e);
            Log.LogInfoWithClassification(LogClassification.Security, "Stopping NIR application.");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            Log.Debug("Register Types.");
            containerRegistry.Register<IApplicationDeploymentService, ApplicationDeploymentService>();

            // Singleton IApplicationDeployment Objects depending on the mode
            containerRegistry.Register<IApplicationDeployment, MockApplicationDeployment>("MockApplicationDeployment");
            containerRegistry.Register<IApplicationDeployment, NirApplicationDeployment>("NirApplicationDeployment");
            containerRegistry.GetContainer().RegisterFactory<IApplicationDeployment>(x =>
            {
                // IsDemoMode is read on each resolve, so switching modes affects only later
                // resolves.
                return x.Resolve<IApplicationDeployment>(Settings.Default.IsDemoMode ? "MockApplicationDeployment" : "NirApplicationDeployment");
            });

            // Singleton IFlyoutManager Object
            containerRegistry.GetContainer().RegisterSingleton<IFlyoutManager, FlyoutManager.Models.FlyoutManager>();

            // Singleton Session Factory Object
            containerRegistry.GetContainer().RegisterFactory<ISessionFactory>(x => BuildSessionFactory());

            // In-Process Database Connection *CHANGED* Event
            containerRegistry.GetContainer().RegisterFactory<DbConnectionSettings>(x =>
            {
                return new DbConnectionSettings(Settings.Default.DbConnectionString);
            });

            // Singleton Event Aggregator Object used later in the controller context registration
            var eventAggregator = containerRegistry.GetContainer().Resolve<IEventAggregator>();

            // Register Controller context - allows local or device connection
            containerRegistry.GetContainer().RegisterFactory<Connection>(x =>
            {
                return new Connection(Settings.Default.Hostname, Settings.Default.TcpipTimeout);
            });

            // ModuleAppSettings NetworkConnectionModel Model
            containerRegistry.GetContainer().RegisterFactory<NetworkConnectionModel>(x =>
            {
                return new NetworkConnectionModel
                {
                    HostName = Settings.Default.Hostname,
                    TcpipTimeout = Settings.Default.TcpipTimeout,
                    IsDemoMode = Settings.Default.IsDemoMode
                };
            });

            var filename = "DemoFile.xlsx";
            // The demo controller expects its workbook under DataPathResolver.BaseDirectory. The
            // path is fixed at registration.
            var filepath = Path.Combine(DataPathResolver.BaseDirectory, filename);
            Log.Debug("Demo filepath is {0}.", filepath);

            // Register a Demo Controller
            // always register this so when when a user switches to Demo, there's no delay
            containerRegistry.GetContainer().RegisterFactory<NirDemoContext>(x => AuditLoggingFactory.CreateWithTarget<NirDemoContext>(new NirDemoContext(filepath), new object[] { filepath }, () =>
            {
                // raise alarms on other active tabs
                eventAggregator.GetEvent<AlarmEventDetected>().Publish();
            }));

            // Register a Logging Controller  - allows commands to be logged
            containerRegistry.GetContainer().RegisterFactory<NirControllerContext>(x => AuditLoggingFactory.CreateWithTarget<NirControllerContext>(new NirControllerContext(x.Resolve<Connection>()), new object[] { x.Resolve<Connection>() }, () =>
            {
                // raise alarms on other active tabs
                eventAggregator.GetEvent<AlarmEventDetected>().Publish();
            }));

            // Register the active controller context depending on the demo mode
            containerRegistry.GetContainer().RegisterFactory<INirControllerContext>(ControllerContextFactory);

            // Register InstanceDialogCoordinator
            containerRegistry.RegisterInstance<IDialogCoordinator>(DialogCoordinator.Instance);

            // Register Alarm Service for NIR Transactions and alarm notifications
            AlarmEventControllerService.SetAlarmServiceInstance(containerRegistry.GetContainer().Resolve<AlarmEventControllerService>());
            // Both alarm services are resolved once and stored statically during registration, so
            // they exist before any module loads.
            AlarmEventRepositoryService.SetAlarmServiceInstance(containerRegistry.GetContainer().Resolve<AlarmEventRepositoryService>());
        }

        /// <summary>
        /// The demo flag is read at resolve time, so the controller type follows the current
        /// setting rather than the one at startup.
        /// </summary>
        private INirControllerContext ControllerContextFactory(IUnityContainer container)
        {
            INirControllerContext controller;

            if (Settings.Default.IsDemoMode)
            {
                controller = container.Resolve<NirDemoContext>();
            }
            else
            {
                controller = container.Resolve<NirControllerContext>();
            }
            return controller;
        }

        protected override Window CreateShell()
        {
            Log.Debug("Create Shell.");
            return Container.Resolve<Shell>();
        }

        protected override void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
        {
            Log.Debug("Configure Default Region Behavior.");
            base.ConfigureDefaultRegionBehaviors(regionBehaviors);

            // AddIfMissing leaves any behavior already registered under the same key in place.
            regionBehaviors.AddIfMissing("DisposableRegion", typeof(DisposeClosedViewsBehavior));
            regionBehaviors.AddIfMissing("IDestructibleRegionBehavior", typeof(DestructibleRegionBehavior));
        }

        protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            Log.Debug("Configure Region Adapter Mappings.");
            base.ConfigureRegionAdapterMappings(regionAdapterMappings);
            regionAdapterMappings.RegisterMapping(typeof(HamburgerMenu), Container.Resolve<HamburgerMenuRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(FlyoutsControl), Container.Resolve<FlyoutsControlRegionAdapter>());
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            Log.Debug("Configure Module catalogs.");
            moduleCatalog.AddModule(typeof(ModuleShellModule));
            moduleCatalog.AddModule(typeof(ModuleConfigInit));
            moduleCatalog.AddModule(typeof(ModuleDiagInit));
            moduleCatalog.AddModule(typeof(ModuleHomeInit));
            moduleCatalog.AddModule(typeof(ModuleAppSettingsInit));
        }

        private void ThemeManager_IsThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            // Update the setting to reflect the new theme
            Settings.Default.ThemeName = e.NewTheme.Name;
            // Every theme change is written to the user config at once.
            Settings.Default.Save();
        }

        private void CheckUpgradeSettings()
        {
            // Check to see if we need to migrate our settings
            if (Settings.Default.SettingsUpgrade)
            {
                try
                {
                    Settings.Default.Upgrade();
                    Settings.Default.SettingsUpgrade = false;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Unable to upgrade previous settings.");
                }
            }
        }

        private static void CheckValidSettingsFile()
        {
            try
            {
                // Opening the per-user config parses it, so corruption surfaces here as
                // ConfigurationErrorsException. On success the backup is overwritten with this
                // known-good copy, which gives the restore path below a readable file.
                var openExeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                var backupFileName = openExeConfiguration.FilePath + ".bak";
                openExeConfiguration.SaveAs(backupFileName, ConfigurationSaveMode.Full, true);
                Log.Info("Created a backup of the User Config file to '{0}'.", backupFileName);
            }
            catch (ConfigurationErrorsException ex)
            {
                // Filename is the file that failed to parse. If it no longer exists, nothing is
                // deleted or restored, but settings are still reloaded.
                var configPath = ex.Filename;
                Log.Warn("User configuration file '{0}' corrupted.", configPath);
                var backupFileName = configPath + ".bak";
                if (File.Exists(configPath))
                {
                    File.Delete(configPath);
                    Log.Warn("Deleted corrupted configuration file '{0}' corrupted.", configPath);

                    // With no backup, the corrupted file is only deleted, so the reload falls back
                    // to default settings.
                    if (!String.IsNullOrEmpty(backupFileName) && File.Exists(backupFileName))
                    {
                        File.Copy(backupFileName, configPath, true);
                        Log.Warn("Restored user config from backup file '{0}' corrupted.", backupFileName);
                    }
                }

                Settings.Default.Reload();
                Log.Warn("Reloaded Settings from backup file.");
            }
        }

        private ISessionFactory BuildSessionFactory()
        {
            // The cached factory is returned on every resolve until Default_PropertyChanged clears
            // it, so a rebuild happens only after a connection string change.
            if (_sessionFactory != null)
            {
                return _sessionFactory;
            }

            //Configure Database Connection String
            var connectionString = Settings.Default.DbConnectionString;
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("connectionString");
            }

            try
            {
                // Create Session Factory
                _sessionFactory = FluentNHibernate.Cfg.Fluently.Configure()
                    .Database(FluentNHibernate.Cfg.Db.MsSqlConfiguration.MsSql2008.ConnectionString(connectionString))
                    .Mappings(m => m.FluentMappings.AddFromAssemblyOf<Core.Entities.RunData>())
                    .BuildSessionFactory();

                // Both purges run without being awaited each time a new factory is built, so they
                // also run after each connection string change, each on the factory just built.
                var sessionFactory = _sessionFactory;
                Task.Factory.StartNew(() =>
                {
                    // Purge Old Log Records
                    SqlDatabaseHelpers.PurgeLogRecordsOlderThan(sessionFactory, Settings.Default.MaxLogAgeDays);
                });

                Task.Factory.StartNew(() =>
                {
                    // Purge Old Alarm Records
                    SqlDatabaseHelpers.PurgeAlarmRecordsOlderThan(sessionFactory, Settings.Default.MaxAlarmAgeDays);
                });

                return sessionFactory;
            }
            catch (FluentNHibernate.Cfg.FluentConfigurationException ex)
            {
                Log.Error(ex, "There was a problem building the session factory using the supplied connection string.");
                throw;
            }
        }


    }
}
