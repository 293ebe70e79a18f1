using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Interfaces;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.ModuleDiagnostics.Models;
using BelteTix.NIR.ModuleDiagnostics.Properties;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using NHibernate;
using NLog;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    /// <summary>
    /// ViewModel for <see cref="Views.AlarmSummary"/>.
    /// </summary>
    public class AlarmSummaryViewModel : BindableBase, IActiveAware, IRegionMemberLifetime
    {
        #region Fields.

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly SqlService _alarmLogService;
        private readonly IFlyoutManager _flyoutManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly List<AlarmFilterModel> _alarmLevels = new List<AlarmFilterModel>();
        private readonly List<AlarmFilterModel> _alarmCategories = new List<AlarmFilterModel>();
        private readonly FlyoutParameters _flyoutParameters = new FlyoutParameters();
        private int _pageIndex;
        private int _pageSize;
        private int _pageCount;
        private ObservableCollection<AlarmEventModel> _alarmLogs = new ObservableCollection<AlarmEventModel>();
        /// <summary>
        /// Starts true so the view shows loading before the first query completes.
        /// </summary>
        private bool _isRefreshing = true;
        private bool _isActive;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sqlService">The SQL service.</param>
        /// <param name="flyoutManager">The flyout manager that controls the flyout menu.</param>
        /// <param name="eventAggregator">The publish/subscribe event aggregator.</param>
        public AlarmSummaryViewModel(SqlService sqlService, IFlyoutManager flyoutManager, IEventAggregator eventAggregator)
        {
            _alarmLogService = sqlService ?? throw new ArgumentNullException(nameof(sqlService));
            _flyoutManager = flyoutManager ?? throw new ArgumentNullException(nameof(flyoutManager));
            _eventAggregator = eventAggregator;

            // Subscribe to filter alarms events
            _eventAggregator.GetEvent<FilterAlarmsEvent>().Subscribe(UpdateLogs);

            // First (<<) button.
            MoveFirstCmd = new DelegateCommand(() => { PageIndex = 1; }, () => PageIndex > 1);

            // Previous (<) button.
            MovePreviousCmd = new DelegateCommand(() => { PageIndex--; }, () => PageIndex > 1);

            // Next (>) button.
            MoveNextCmd = new DelegateCommand(() => { PageIndex++; }, () => PageIndex < PageCount);

            // Last (>>) button.
            MoveLastCmd = new DelegateCommand(() => { PageIndex = PageCount; }, () => PageIndex < PageCount);

            // Search (Magnifying glass) button.
            SearchCmd = new DelegateCommand(OpenAlarmFilter);
        }

        /// <summary>
        /// Copies the filter selections into the lists AddQueryConstraints reads, so a tick changed
        /// in the flyout waits for the next apply, then rebuilds from page 1 since the filtered row
        /// count may differ.
        /// </summary>
        private void UpdateLogs(FilterAlarmsArg arg)
        {
            _alarmLevels.Clear();
            _alarmLevels.AddRange(arg.Levels.Select(x => new AlarmFilterModel { CategoryName = x.CategoryName, IsSelected = x.IsSelected }));

            _alarmCategories.Clear();
            _alarmCategories.AddRange(arg.Categories.Select(x => new AlarmFilterModel { CategoryName = x.CategoryName, IsSelected = x.IsSelected }));

            ReadLogs(true);
        }

        /// <summary>
        /// Whether search results are still loading.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// On becoming active, load page size from settings. On deactivation, save page size to settings.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The event is raised before the settings load or save, so handlers see the new
                // state first.
                _isActive = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);

                if (_isActive)
                {
                    // Assigning PageSize from settings triggers the first load, because its setter
                    // calls ReadLogs with a reset.
                    InitializeViewModel();
                }
                else
                {
                    // Save the page size.
                    Settings.Default.AlarmLogsPageSize = PageSize;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Event raised when <see cref="IsActive"/> changes.
        /// </summary>
        public event EventHandler IsActiveChanged;

        private void InitializeViewModel()
        {
            // Load page size.
            PageSize = Settings.Default.AlarmLogsPageSize;
        }

        /// <summary>
        /// Sets the page number to 1 and refreshes the logs.
        /// </summary>
        public DelegateCommand MoveFirstCmd { get; private set; }

        /// <summary>
        /// Decrements page number and refreshes the logs.
        /// </summary>
        public DelegateCommand MovePreviousCmd { get; private set; }

        /// <summary>
        /// Increments page number and refreshes the logs.
        /// </summary>
        public DelegateCommand MoveNextCmd { get; private set; }

        /// <summary>
        /// Sets the page number to <see cref="PageCount"/> and refreshes the logs.
        /// </summary>
        public DelegateCommand MoveLastCmd { get; private set; }

        /// <summary>
        /// Opens the alarm filter flyout.
        /// </summary>
        public DelegateCommand SearchCmd { get; private set; }

        /// <summary>
        /// Paging control. Minimum value is 1. Minimum value is used to format <see cref="Views.AlarmSummary"/> pagination controls.
        /// </summary>
        public int PageIndex
        {
            get => _pageIndex;
            set
            {
                // The callback runs only when the value really changes, so setting the same page
                // again does not reload.
                SetProperty(ref _pageIndex, value, () => ReadLogs());

                // Commands are re-evaluated on every assignment, including after PageCount changes
                // during a reset.
                MoveFirstCmd.RaiseCanExecuteChanged();
                MovePreviousCmd.RaiseCanExecuteChanged();
                MoveNextCmd.RaiseCanExecuteChanged();
                MoveLastCmd.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Page size control.
        /// </summary>
        public int PageSize
        {
            get => _pageSize;
            // A new page size changes the page count, so the count is queried again and the view
            // returns to page 1.
            set => SetProperty(ref _pageSize, value, () => ReadLogs(true));
        }

        /// <summary>
        /// Paging control.
        /// </summary>
        public int PageCount
        {
            get => _pageCount;
            set => SetProperty(ref _pageCount, value);
        }

        /// <summary>
        /// The log results.
        /// </summary>
        public ObservableCollection<AlarmEventModel> AlarmLogs
        {
            get => _alarmLogs;
            set => SetProperty(ref _alarmLogs, value);
        }

        private void OpenAlarmFilter()
        {
            _flyoutManager?.OpenFlyoutViaNavService(FlyoutRegionNames.FlyoutRegion, "AlarmFilter", _flyoutParameters);
        }

        /// <summary>
        /// Async void, so an exception from the repository calls is published here rather than
        /// left to escape to the dispatcher; IsRefreshing is cleared either way.
        /// </summary>
        private async void ReadLogs(bool reset = false)
        {
            IsRefreshing = true;

            try
            {
                if (reset)
                {
                    // Query the page count and reset the index to the first page.
                    PageCount = await Task.Run(GetPageCountFromRepository);
                    // Setting PageIndex to 1 raises its own ReadLogs when the index was not already 1,
                    // so a reset can start a second load beside the one below.
                    PageIndex = 1;
                }

                // Query the log entities from the repository.
                var logs = await Task.Run(ReadLogsFromRepository);

                AlarmLogs.Clear();
                AlarmLogs.AddRange(logs);
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e, null));
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private IList<AlarmEventModel> ReadLogsFromRepository()
        {
            try
            {
                using (var session = _alarmLogService.SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    // Set up the query.
                    var query = session.QueryOver<AlarmEventEntity>();

                    // Add the query constraints.
                    AddQueryConstraints(query);

                    // Take the specified page.
                    var results = query.Skip((PageIndex - 1) * PageSize)
                        .Take(PageSize)
                        .List()
                        .Select(x => new AlarmEventModel(x))
                        .ToList();

                    transaction.Commit();

                    // Return the filtered logs.
                    return results;
                }
            }
            catch (HibernateException e)
            {
                Log.Error(e, "Unable to query alarm logs from repository.");
                throw;
            }
        }

        private int GetPageCountFromRepository()
        {
            try
            {
                using (var session = _alarmLogService.SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    // Set up the base query, which includes the filter selections.
                    var query = session.QueryOver<AlarmEventEntity>();

                    // Add the query constraints.
                    AddQueryConstraints(query);

                    // Calculate the scalar row count.
                    var rows = query.RowCountInt64();

                    // If there's nothing there, we need at least 1 page.
                    if (rows == 0)
                    {
                        // Returns before the commit; disposing the transaction then rolls it back,
                        // which is harmless for a read.
                        return 1;
                    }

                    // Divides by PageSize, so a stored page size of zero makes this throw instead
                    // of returning a count.
                    var fullPages = (int)(rows / PageSize);
                    transaction.Commit();

                    // Rounds up so a partial last page still counts: 25 rows at page size 10 give
                    // 2 full pages plus 1, so 3 pages.
                    return rows % PageSize == 0 ? fullPages : fullPages + 1;
                }
            }
            catch (HibernateException e)
            {
                Log.Error(e, "Exception occurred counting logs from repository: {0}");
                throw;
            }
        }

        /// <summary>
        /// Applies the same filter to the count and the page query, so page numbers match the rows
        /// shown. A group with nothing selected adds no restriction and so matches every value.
        /// </summary>
        private void AddQueryConstraints(IQueryOver<AlarmEventEntity, AlarmEventEntity> query)
        {
            // Check if the sent filter has any selected items before adding it to the query.
            if (_alarmLevels.Any(x => x.IsSelected))
            {
                // CategoryName must be an exact AlarmLevel name; any other text makes Enum.Parse
                // throw.
                var selectedLevels = _alarmLevels.Where(x => x.IsSelected).Select(x => x.CategoryName).Select(x => Enum.Parse(typeof(AlarmLevel), x)).ToArray();

                query
                    .WhereRestrictionOn(x => x.AlarmLevel)
                    .IsIn(selectedLevels);
            }

            if (_alarmCategories.Any(x => x.IsSelected))
            {
                // CategoryName must be an exact AlarmCategory name, or Enum.Parse throws.
                var selectedCategories = _alarmCategories.Where(x => x.IsSelected).Select(x => x.CategoryName).Select(x => Enum.Parse(typeof(AlarmCategory), x)).ToArray();

                query
                    .WhereRestrictionOn(x => x.AlarmCategory)
                    .IsIn(selectedCategories);
            }
        }

        #region IRegionMemberLifetime Interface.

        /// <summary>
        /// Never keep this view in memory.
        /// </summary>
        public bool KeepAlive => false;

        #endregion
    }
}
