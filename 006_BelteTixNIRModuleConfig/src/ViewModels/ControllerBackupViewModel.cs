/*
 * Lets the user save the controller's current general and product settings as a database backup,
 * restore one onto the controller, or delete one. Activation through IsActive opens an NHibernate
 * session and loads the stored backups into a list view. Deactivation cancels any running save or
 * restore and disposes that session, so the commands rely on the view being active. Save and
 * restore each run two stages in turn, general settings then products, and report progress into
 * ProgressBarValue. That value drives ProgressBarVisibility, which enables or disables all three
 * commands, so none of them can start while the bar is visible.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Core;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.ModuleConfig.Models;
using BelteTix.NIR.ModuleConfig.Persistence;
using MahApps.Metro.Controls.Dialogs;
using NHibernate;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using NLog;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// Backup/restore user setup regions.
    /// </summary>
    public class ControllerBackupViewModel : BindableBase, IActiveAware
    {
        /// <summary>
        /// Controller that settings are read from when saving and written to when restoring.
        /// </summary>
        private readonly INirControllerContext _context;
        private readonly IEventAggregator _eventAggregator;
        private readonly SqlService _sqlService;
        private readonly IDialogCoordinator _dialogCoordinator;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private double _progressBarValue;
        private ICollectionView _backups;
        private ObservableCollection<BackupLogModel> _backupLogModels;
        /// <summary>
        /// Replaced at the start of each save or restore; CancelAsync cancels whichever source was
        /// created last.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        /// <summary>
        /// Starts collapsed so the commands are enabled before any operation has run.
        /// </summary>
        private Visibility _progressBarVisibility = Visibility.Collapsed;
        /// <summary>
        /// Opened each time the view becomes active and disposed when it is deactivated; backup
        /// queries, saves and deletes all go through it.
        /// </summary>
        private NHibernate.ISession _session;
        private string _userMsg;
        private bool _isActive;

        public ControllerBackupViewModel(INirControllerContext context, IEventAggregator eventAggregator,
            SqlService sqlService, IDialogCoordinator dialogCoordinator)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _sqlService = sqlService ?? throw new ArgumentNullException(nameof(sqlService));
            _dialogCoordinator = dialogCoordinator ?? throw new ArgumentNullException(nameof(dialogCoordinator));
            _eventAggregator = eventAggregator;
            // All three commands share one guard, so they are enabled or disabled together.
            DeleteBackupCmd = new DelegateCommand(DeleteBackup, CanBackupOrRestoreOrDelete);
            SaveBackupCmd = new DelegateCommand(SaveBackup, CanBackupOrRestoreOrDelete);
            RestoreBackupCmd = new DelegateCommand(RestoreBackup, CanBackupOrRestoreOrDelete);
        }

        /// <summary>
        /// Stored backups.
        /// </summary>
        public ICollectionView Backups
        {
            get => _backups;
            set => SetProperty(ref _backups, value);
        }

        /// <summary>
        /// Delete a selected stored backup.
        /// </summary>
        public DelegateCommand DeleteBackupCmd { get; private set; }

        /// <summary>
        /// Save current settings to database.
        /// </summary>
        public DelegateCommand SaveBackupCmd { get; private set; }

        /// <summary>
        /// Restore a stored backup.
        /// </summary>
        public DelegateCommand RestoreBackupCmd { get; private set; }

        /// <summary>
        /// Message to display to user.
        /// </summary>
        public string UserMsg
        {
            get => _userMsg;
            set => SetProperty(ref _userMsg, value);
        }

        /// <summary>
        /// Value of progress bar.
        /// </summary>
        public double ProgressBarValue
        {
            get => _progressBarValue;
            set
            {
                SetProperty(ref _progressBarValue, value);
                // Any value below 100 shows the bar and 100 or more hides it; e.g. a report of 42
                // makes it Visible and disables the commands, and a final 100 collapses it and
                // enables them again.
                ProgressBarVisibility = value < 100d ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visibility of progress bar.
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set
            {
                SetProperty(ref _progressBarVisibility, value);
                // The guard reads ProgressBarVisibility, so each command must be told to requery
                // whenever the visibility changes.
                DeleteBackupCmd.RaiseCanExecuteChanged();
                RestoreBackupCmd.RaiseCanExecuteChanged();
                SaveBackupCmd.RaiseCanExecuteChanged();
            }
        }

        private bool CanBackupOrRestoreOrDelete() => ProgressBarVisibility != Visibility.Visible;

        /// <inheritdoc />
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                IsActiveChanged?.Invoke(this, new EventArgs());
                if (_isActive)
                {
                    // Reloads the backup list from the database on every activation, replacing the
                    // previous collection and view.
                    InitializeViewModel();
                }
                else
                {
                    // Cancels any running save or restore and then releases the session; a new
                    // session is opened on the next activation.
                    CancelAsync();
                    _session?.Dispose();
                }
            }
        }

        /// <inheritdoc />
        public event EventHandler IsActiveChanged;

        private void InitializeViewModel()
        {
            _session = _sqlService.SessionFactory.OpenSession();
            var backups = _session.QueryOver<ControllerBackupLog>().List()
                .Select(x => new BackupLogModel(x)).ToList();
            _backupLogModels = new ObservableCollection<BackupLogModel>(backups);
            // The default collection view tracks the current item, which the restore and delete
            // commands read as the selected backup.
            Backups = CollectionViewSource.GetDefaultView(_backupLogModels);
        }

        private async void RestoreBackup()
        {
            // With no selected backup the command does nothing.
            var selectedBackupLog = Backups.CurrentItem as BackupLogModel;
            if (selectedBackupLog == null)
            {
                return;
            }

            var result = await _dialogCoordinator.ShowMessageAsync(
                this,
                "Confirm restore",
                "Are you sure you want to overwrite the settings using this backup?",
                MessageDialogStyle.AffirmativeAndNegative);

            // Only an explicit negative answer aborts; the affirmative answer continues to the
            // restore.
            if (result == MessageDialogResult.Negative)
            {
                return;
            }

            try
            {
                // A fresh source for each run, so a token cancelled by an earlier deactivation
                // does not stop this one.
                _cancelTokenSource = new CancellationTokenSource();

                UserMsg = "Restoring settings...";
                var restoreSystem =
                    new RestoreControllerSettings(selectedBackupLog.Log.GeneralSettings, _context);
                // Progress<double> raises its handler on the context it was created on, here the
                // UI thread that ran the command, so the bar is updated there. General settings
                // are restored before products.
                await restoreSystem.RestoreAsync(_cancelTokenSource.Token, new Progress<double>(x => ProgressBarValue = x));

                var restoreProducts =
                    new RestoreProducts(selectedBackupLog.Log.ProductSettings, _context);
                // Products are restored from the backup's product document once the general
                // settings are done, and the same bar reports this second stage.
                await restoreProducts.RestoreAsync(_cancelTokenSource.Token,
                    new Progress<double>(x => ProgressBarValue = x));

                UserMsg = "Successfully restored all settings.";
            }
            catch (NotSupportedException ex)
            {
                // Failures of these types are logged and passed on through ExceptionRaisedEvent;
                // UserMsg keeps its "Restoring settings..." text.
                Log.Error(ex, "Exception occured restoring system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, "Exception occured restoring system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, "Exception occured restoring system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from deactivation, so it is only logged at debug level.
                Log.Debug("Restore cancelled.");
            }
            finally
            {
                // A failed or cancelled step stops short of 100; this hides the bar and enables
                // the commands again.
                ProgressBarValue = 100;
            }
        }

        private async void SaveBackup()
        {
            var description =
                await _dialogCoordinator.ShowInputAsync(this, "Description", "Enter a brief description of the backup.");
            // A null description means the input dialog was cancelled, so nothing is saved.
            if (description == null)
            {
                return;
            }

            try
            {
                _cancelTokenSource = new CancellationTokenSource();
                var saveSettings = new SaveControllerSettings(_context);
                // General settings are read first because the product stage needs the product
                // count they report.
                await saveSettings.SaveAsync(CancellationToken.None, new Progress<double>(x => ProgressBarValue = x));

                var saveProducts = new SaveProducts(_context);
                await saveProducts.SaveAsync(saveSettings.SystemVariables.ProductCount, _cancelTokenSource.Token,
                    new Progress<double>(x => ProgressBarValue = x));

                // The record is written in its own transaction only after both documents exist, so
                // a failure or cancellation in either stage leaves no record.
                using (var transaction = _session.BeginTransaction())
                {
                    // Besides both XML documents, the record stores the controller version, a UTC
                    // timestamp, the machine and user names, the application version and the
                    // user's description.
                    var log = new ControllerBackupLog
                    {
                        ControllerVersion =
                            _context.Version.Version.ToString(CultureInfo.InvariantCulture),
                        GeneralSettings = saveSettings.XmlDataDocument,
                        ProductSettings = saveProducts.XmlDataDocument,
                        TimestampUtc = DateTime.UtcNow,
                        ComputerName = Environment.MachineName,
                        Username = Environment.UserName,
                        AppVersion =
                            Assembly.GetEntryAssembly()?.GetName().Version.ToString(),
                        Description = description,
                    };
                    _session.Save(log);
                    transaction.Commit();

                    // Added only after the commit, so the list shows just backups that were
                    // stored; the observable collection updates the bound view.
                    _backupLogModels.Add(new BackupLogModel(log));
                }
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, "Exception occured backing up the system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, "Exception occured backing up the system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, "Exception occured backing up the system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (InvalidOperationException ex)
            {
                // Besides the types caught in RestoreBackup, InvalidOperationException is also
                // logged and published here.
                Log.Error(ex, "Exception occured backing up the system data.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Backup cancelled.");
            }
            finally
            {
                ProgressBarValue = 100;
            }
        }

        private async void DeleteBackup()
        {
            var selectedBackupLog = Backups.CurrentItem as BackupLogModel;
            if (selectedBackupLog == null)
            {
                return;
            }

            var result = await _dialogCoordinator.ShowMessageAsync(
                this,
                "Confirm delete",
                "Are you sure you want to delete this backup? This cannot be undone.",
                MessageDialogStyle.AffirmativeAndNegative);

            if (result == MessageDialogResult.Negative)
            {
                return;
            }

            try
            {
                // The entity is deleted in its own transaction, and the list entry is removed only
                // after the commit succeeds.
                using (var transaction = _session.BeginTransaction())
                {
                    _session.Delete(selectedBackupLog.Log);
                    transaction.Commit();
                }

                _backupLogModels.Remove(selectedBackupLog);
                UserMsg = "Deleted backup";
            }
            catch (Exception ex)
            {
                // Any failure is logged and published and leaves the list and message unchanged.
                // Delete shows no progress bar, so the commands stay enabled while it runs.
                Log.Error(ex, "Unable to delete backup log.");
                _eventAggregator.GetEvent<Core.PubSubEvents.ExceptionRaisedEvent>().Publish(
                    new Core.PubSubEvents.ExceptionRaisedEventArgs(ex));
            }
        }

        private void CancelAsync()
        {
            Log.Debug("Cancel all tasks.");
            // Null-safe when no save or restore has started since construction.
            _cancelTokenSource?.Cancel();
        }
    }
}
