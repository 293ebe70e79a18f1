/*
 * Pages through application log records read with NHibernate, filtered by the level and category
 * choices that arrive in FilterAppLogsEvent. Activating the view loads the saved page size, and a
 * change of size starts a recount and a reload from page one. Deactivating the view saves the size
 * back. ReadLogs runs the count and page queries on the thread pool, replaces the contents of
 * AppLogs, and keeps IsRefreshing set while it works. The four move commands only change
 * PageIndex, whose setter reloads the page and refreshes which commands can run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Interfaces;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Core.Logs;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.ModuleDiagnostics.Models;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Properties;
using NLog;
using NHibernate;
using NHibernate.Exceptions;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class AppLogsViewModel : BindableBase, IActiveAware
    {
        private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();
        private readonly SqlService _auditLogService;
        private readonly FlyoutParameters _flyoutParameters = new FlyoutParameters();
        private readonly IFlyoutManager _flyoutManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// These are the filter selections copied from the last FilterAppLogsEvent. While nothing
        /// is selected in a list, AddQueryConstraints puts no restriction on that column.
        /// </summary>
        private readonly List<AppLogsFilterModel> _appLogLevels = new List<AppLogsFilterModel>();
        private readonly List<AppLogsFilterModel> _appLogCategories = new List<AppLogsFilterModel>();

        private ObservableCollection<AppLogModel> _appLogs;
        private int _pageSize;
        private int _pageCount;
        private int _pageIndex = 1;
        private bool _isActive;
        /// <summary>
        /// Starts true and is only cleared in the finally block of ReadLogs.
        /// </summary>
        private bool _isRefreshing = true;

        public AppLogsViewModel(SqlService sqlService, IFlyoutManager flyoutManager, IEventAggregator eventAggregator)
        {
            _auditLogService = sqlService ?? throw new ArgumentNullException(nameof(sqlService));
            _flyoutManager = flyoutManager ?? throw new ArgumentNullException(nameof(flyoutManager));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Each applied filter replaces the stored selection and reloads from page one through
            // UpdateLogs.
            _eventAggregator.GetEvent<FilterAppLogsEvent>().Subscribe(UpdateLogs);

            AppLogs = new ObservableCollection<AppLogModel>();
            // A move command is enabled only while its target page exists: first and previous need
            // an index above 1, and next and last need an index below PageCount.
            MoveFirstCmd = new DelegateCommand(() => { PageIndex = 1; }, () => PageIndex > 1);
            MovePreviousCmd = new DelegateCommand(() => { PageIndex--; }, () => PageIndex > 1);
            MoveNextCmd = new DelegateCommand(() => { PageIndex++; }, () => PageIndex < PageCount);
            MoveLastCmd = new DelegateCommand(() => { PageIndex = PageCount; }, () => PageIndex < PageCount);
            SearchCmd = new DelegateCommand(InitializeViewModel);
            SearchCmd = new DelegateCommand(OpenLogFilter);
        }

        public bool IsActive
        {
            get => _isActive;
            // The event is raised on every set, even when the value has not changed. Activation
            // reads the page size from settings, and deactivation writes the current size back and
            // saves it.
            set
            {
                _isActive = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);

                if (_isActive)
                {
                    InitializeViewModel();
                }
                else
                {
                    Settings.Default.AppLogsPageSize = PageSize;
                    Settings.Default.Save();
                }
            }
        }
        public event EventHandler IsActiveChanged;

        private void UpdateLogs(FilterAppLogsArg arg)
        {
            // The lists are cleared before refilling, so each filter event replaces the earlier
            // selection instead of adding to it; they take copies, so a tick changed in the flyout
            // waits for the next apply.
            _appLogLevels.Clear();
            _appLogLevels.AddRange(arg.Levels.Select(x => new AppLogsFilterModel { CategoryName = x.CategoryName, IsSelected = x.IsSelected }));

            _appLogCategories.Clear();
            _appLogCategories.AddRange(arg.Categories.Select(x => new AppLogsFilterModel { CategoryName = x.CategoryName, IsSelected = x.IsSelected }));

            // The reset recounts the pages for the new filter and returns to page 1, since the old
            // index may lie past the filtered page count.
            ReadLogs(true);
        }

        private void InitializeViewModel()
        {
            // SetProperty runs its callback only when the value differs, so re-activating with the
            // same saved size does not reload the logs.
            PageSize = Settings.Default.AppLogsPageSize;
        }

        public DelegateCommand MoveFirstCmd { get; private set; }
        public DelegateCommand MovePreviousCmd { get; private set; }
        public DelegateCommand MoveNextCmd { get; private set; }
        public DelegateCommand MoveLastCmd { get; private set; }
        public DelegateCommand SearchCmd { get; private set; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
        }

        public int PageIndex
        {
            get => _pageIndex;
            set
            {
                SetProperty(ref _pageIndex, value, () => { ReadLogs(); }, nameof(PageIndex));
                // CanExecute is re-evaluated here, after the new index is stored.
                MoveFirstCmd.RaiseCanExecuteChanged();
                MovePreviousCmd.RaiseCanExecuteChanged();
                MoveNextCmd.RaiseCanExecuteChanged();
                MoveLastCmd.RaiseCanExecuteChanged();
            }
        }

        public int PageSize
        {
            get => _pageSize;
            // A new size changes the page count, so the read resets to page 1 with a recount.
            set => SetProperty(ref _pageSize, value, () => { ReadLogs(true); }, nameof(PageSize));
        }

        public int PageCount
        {
            get => _pageCount;
            set => SetProperty(ref _pageCount, value, nameof(PageCount));
        }
        public ObservableCollection<AppLogModel> AppLogs
        {
            get => _appLogs;
            set => SetProperty(ref _appLogs, value, nameof(AppLogs));
        }
        
        private void OpenLogFilter()
        {
            // The filter choices reach this view model only through FilterAppLogsEvent, which
            // UpdateLogs handles; the parameters passed here stay empty.
            _flyoutManager?.OpenFlyoutViaNavService(FlyoutRegionNames.FlyoutRegion,"AppLogsFilter",_flyoutParameters);
        }

        /// <summary>
        /// async void: an exception thrown by either repository call is published here, as it
        /// would otherwise escape to the dispatcher, and IsRefreshing is cleared either way.
        /// </summary>
        private async void ReadLogs(bool reset = false)
        {
            // Both repository calls run through Task.Run, which keeps the queries off the calling
            // thread. After each await the code continues on the captured context, where
            // PageCount, PageIndex and AppLogs are updated.
            IsRefreshing = true;

            try
            {
                if (reset)
                {
                    PageCount = await Task.Run(GetPageCountFromRepository);
                    PageIndex = 1;
                }

                var logs = await Task.Run(ReadLogsFromRepository);

                // The collection is cleared and refilled in place rather than replaced, so
                // bindings to AppLogs keep the same instance.
                AppLogs.Clear();
                AppLogs.AddRange(logs);
            }
            catch (Exception e)
            {
                // Failures are reported through ExceptionRaisedEvent. AppLogs keeps its previous
                // rows when a query fails, because it is only cleared after the page query
                // returns.
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private IList<AppLogModel> ReadLogsFromRepository()
        {
            try
            {
                Log.Debug("Query application logs from repository.");
                using (var session = _auditLogService.SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    var query = session.QueryOver<LogMsg>();

                    AddQueryConstraints(query);

                    // Paging is applied in the query: page 3 with a size of 20 skips 40 rows and
                    // takes the next 20, and each row is wrapped in an AppLogModel.
                    var appLogs = query.Skip((PageIndex - 1) * PageSize).Take(PageSize).List()
                        .Select(x => new AppLogModel(x)).ToList();

                    transaction.Commit();
                    return appLogs;
                }
            }
            catch (HibernateException e)
            {
                // The error is logged and rethrown, so ReadLogs publishes it as an
                // ExceptionRaisedEvent.
                Log.Error(e, "Unable to query logs from repository.");
                throw;
            }
        }

        private int GetPageCountFromRepository()
        {
            try
            {
                using (var session = _auditLogService.SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    var query = session.QueryOver<LogMsg>();

                    AddQueryConstraints(query);

                    var rowCount = query.RowCountInt64();

                    // An empty result still counts as one page, so PageIndex 1 stays in range and
                    // the next and last commands stay disabled.
                    if (rowCount == 0)
                        return 1;

                    var pageCount = (int)(rowCount / PageSize);

                    transaction.Commit();

                    // The count rounds up. At 20 rows per page, 45 rows give 45 / 20 = 2 full
                    // pages plus a remainder of 5, so 3 pages; 40 rows give exactly 2.
                    return rowCount % PageSize == 0 ? pageCount : pageCount + 1;
                }
            }
            catch (HibernateException e)
            {
                Log.Error(e, "Exception occurred counting logs from repository: {0}");
                throw;
            }
        }

        private void AddQueryConstraints(IQueryOver<LogMsg, LogMsg> query)
        {
            // Selected level names are matched against the Priority column, and category names
            // against Category. When both lists have selections, both IN restrictions apply to
            // each row.
            if (_appLogLevels.Any(x => x.IsSelected))
            {
                var selected = _appLogLevels.Where(x => x.IsSelected).Select(x => x.CategoryName).ToArray();
                query.WhereRestrictionOn(x => x.Priority).IsIn(selected);
            }

            if (_appLogCategories.Any(x => x.IsSelected))
            {
                var selected = _appLogCategories.Where(x => x.IsSelected).Select(x => x.CategoryName).ToArray();
                query.WhereRestrictionOn(x => x.Category).IsIn(selected);
            }
        }
    }
}
