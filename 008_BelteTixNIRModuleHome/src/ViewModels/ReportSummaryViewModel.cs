/*
 * Lists stored controller runs in a paged, filterable grid and draws the histogram of the selected
 * run. The toolbar view model supplies field, filter, sort order, page index and size.
 * ReadPageCount and FillRunRecords copy these onto the shared SqlService before each query. The
 * search command runs both with the page reset to 1, while a page change only refills. The first
 * activation connects and loads the first page; deactivation saves settings and drops the
 * NewRunDataReadEvent subscription that appends runs as they are read. Database failures are
 * logged and republished as HistoryExceptionRaisedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.History.Migrations;
using BelteTix.NIR.ModuleHome.Models;
using NLog;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using BelteTix.NIR.ModuleHome.Properties;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using BelteTix.WpfUserControls.ViewModels;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class ReportSummaryViewModel : BindableBase, IActiveAware, IRegionMemberLifetime
    {
        private readonly SqlService _runsService;
        private readonly IEventAggregator _eventAggregator;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set after the first activation whether or not the connection succeeded, so every later
        /// activation skips loading entirely.
        /// </summary>
        private bool _isInitialized;
        private RunDataModel _selectedRun;
        private bool _isActive;
        /// <summary>
        /// The only event subscription; it is disposed on deactivation and is not renewed anywhere
        /// in this class.
        /// </summary>
        private SubscriptionToken _token;

        public HistogramDataViewModel HistogramDataViewModel { get; set; } = new HistogramDataViewModel();

        public ObservableCollection<RunDataModel> Runs { get; set; } = new ObservableCollection<RunDataModel>();

        public ReportSummaryViewModel(SqlService runsService, IEventAggregator eventAggregator,
            HistoryGetControllerRunViewModel controllerRunViewModel)
        {
            _runsService = runsService ?? throw new ArgumentNullException(nameof(runsService));
            _eventAggregator = eventAggregator ??
                               throw new ArgumentNullException(nameof(eventAggregator));
            HistoryGetControllerRunViewModel = controllerRunViewModel ??
                                               throw new ArgumentNullException(
                                                   nameof(controllerRunViewModel));

            // The keys are RunData property names taken with nameof, so renaming a property keeps
            // them in step; the values are the captions handed to the toolbar.
            var filterLabels = new Dictionary<string, string>
            {
                { nameof(RunData.DateStart), "Start Date" },
                { nameof(RunData.DateEnd), "End Date" },
                { nameof(RunData.ControllerName), "Controller" },
                { nameof(RunData.Optional1Label), "Optional 1" },
                { nameof(RunData.Optional2Label), "Optional 2" },
                { nameof(RunData.Optional3Label), "Optional 3" }
            };

            this.DataGridNavToolbarViewModel = new DataGridNavToolbarViewModel(filterLabels);

            // Search recounts pages for the new filter before loading, and goes back to page 1
            // because the old index may exceed the new page count.
            var searchCmd = new DelegateCommand( () =>
            {
                ReadPageCount();
                DataGridNavToolbarViewModel.PageIndex = 1;
                FillRunRecords();
            } );

            DataGridNavToolbarViewModel.SearchCmd.RegisterCommand( searchCmd );

            // A page change keeps the filter and page count, so it only refills the grid.
            var indexChangedCmd = new DelegateCommand( FillRunRecords );
            DataGridNavToolbarViewModel.IndexChangedCmd.RegisterCommand( indexChangedCmd );
            DataGridNavToolbarViewModel.PageSize = BelteTix.NIR.ModuleHome.Properties.Settings.Default.HistoryPageSize;
            // Sorting starts out descending.
            DataGridNavToolbarViewModel.IsAscending = false;

            // ThreadOption.UIThread delivers the event on the UI thread, which Runs needs because
            // it is an ObservableCollection bound to the view.
            _token = _eventAggregator.GetEvent<NewRunDataReadEvent>()
                .Subscribe( AddRecordToView, ThreadOption.UIThread );
        }

        public DataGridNavToolbarViewModel DataGridNavToolbarViewModel { get; set; }
        public HistoryGetControllerRunViewModel HistoryGetControllerRunViewModel { get; set; }

        public RunDataModel SelectedRun
        {
            get => _selectedRun;
            // The histogram is rebuilt only when the selection actually changes.
            set => SetProperty( ref _selectedRun, value, UpdateHistogramView );
        }

        /// <summary>
        /// With KeepAlive false, the Prism region drops this view once it is deactivated.
        /// </summary>
        public bool KeepAlive => false;

        #region IActiveAware implementation

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                // IsActiveChanged is raised on every set, even when the value stays the same.
                IsActiveChanged?.Invoke( this, new EventArgs() );

                if ( _isActive )
                {
                    if ( _isInitialized )
                    {
                        return;
                    }

                    // Connecting comes first so that a migration failure is published as an event.
                    // The page count and page index must be set before FillRunRecords reads that
                    // page.
                    ConnectToDataSource();

                    ReadPageCount();
                    DataGridNavToolbarViewModel.PageIndex = 1;
                    HistoryGetControllerRunViewModel.Initialize();
                    FillRunRecords();
                    _isInitialized = true;
                }
                else
                {
                    // Deactivation saves the module settings and notifies the run-fetch view
                    // model. Once _token is disposed, newly read runs no longer reach Runs.
                    BelteTix.NIR.ModuleHome.Properties.Settings.Default.Save();
                    HistoryGetControllerRunViewModel.OnNavigatedFrom();
                    _token?.Dispose();
                }
            }
        }

        public event EventHandler IsActiveChanged;

        #endregion

        private void FillRunRecords()
        {
            try
            {
                // The inner handler logs and rethrows, and the outer one publishes, so a failed
                // read is both logged and reported and never escapes to the command or the
                // IsActive setter.
                try
                {
                    _runsService.FieldName = DataGridNavToolbarViewModel.FieldName;
                    _runsService.Filter = DataGridNavToolbarViewModel.Filter;
                    _runsService.IsAscending = DataGridNavToolbarViewModel.IsAscending;

                    IList<RunData> runRecords = _runsService.ReadRunRecords( DataGridNavToolbarViewModel.PageIndex,
                        DataGridNavToolbarViewModel.PageSize );

                    // Runs is cleared only after the query returns, so a failed read leaves the
                    // previous page on screen.
                    Runs.Clear();
                    foreach ( var runRecord in runRecords )
                    {
                        var model = new RunDataModel( runRecord );
                        Runs.Add( model );
                    }
                }
                catch ( Exception e )
                {
                    Logger.Log( LogLevel.Error, e, "Unable to read the run history from the database." );
                    throw;
                }
            }
            catch ( Exception e )
            {
                _eventAggregator.GetEvent<HistoryExceptionRaisedEvent>()
                    .Publish( new HistoryExceptionRaisedEventArgs( e ) );
            }
        }

        /// <summary>
        /// Appends the new run at the end whatever the current page, filter or sort order, so the
        /// grid can show more than PageSize rows until the next refill.
        /// </summary>
        private void AddRecordToView(NewRunDataReadEventArgs args)
        {
            var model = new RunDataModel( args.RunData );
            Runs.Add( model );
        }

        private void ConnectToDataSource()
        {
            try
            {
                // Reading SessionFactory is the step that can raise HistoryMigrationException, and
                // its value is discarded. Only that exception type is caught here; any other
                // propagates to the IsActive setter.
                var unused = _runsService.SessionFactory;
                _isInitialized = true;
            }
            catch ( HistoryMigrationException e )
            {
                _eventAggregator.GetEvent<HistoryExceptionRaisedEvent>()
                    .Publish( new HistoryExceptionRaisedEventArgs( e ) );
            }
        }

        private void ReadPageCount()
        {
            try
            {
                _runsService.FieldName = DataGridNavToolbarViewModel.FieldName;
                _runsService.Filter = DataGridNavToolbarViewModel.Filter;
                _runsService.IsAscending = DataGridNavToolbarViewModel.IsAscending;

                // A database error is logged and published, as FillRunRecords does, so it does not
                // leave the search command or activation.
                var count = _runsService.GetPageCount( DataGridNavToolbarViewModel.PageSize );
                DataGridNavToolbarViewModel.PageCount = count;
            }
            catch ( Exception e )
            {
                Logger.Log( LogLevel.Error, e, "Unable to read the number of pages in run history database." );
                _eventAggregator.GetEvent<HistoryExceptionRaisedEvent>()
                    .Publish( new HistoryExceptionRaisedEventArgs( e ) );
            }
        }

        private void UpdateHistogramView()
        {
            // Clearing the selection leaves the previously drawn histogram in place.
            if ( SelectedRun == null )
            {
                return;
            }

            HistogramDataViewModel.XaxisLabel = SelectedRun.RunDataEntity.UnitOfMeasure;
            HistogramDataViewModel.YaxisFormatter = x => x.ToString( "N0" );
            HistogramDataViewModel.Title = "TBD";

            var labels = new List<string>();
            // Each label is a bin's starting value. With Floor 10 and BinWidth 0.5, bin 0 is
            // "10.00", bin 1 is "10.50" and bin 3 is "11.50".
            for ( int i = 0; i < HistogramEntity.BinCount; i++ )
            {
                var x = SelectedRun.RunDataEntity.Histogram.Floor +
                        i * SelectedRun.RunDataEntity.Histogram.BinWidth;
                labels.Add( $"{x:N2}" );
            }

            HistogramDataViewModel.Labels = labels.ToArray();

            // Runs uploaded as actual data hold their bins as values, the others as counts.
            double[] yValues = SelectedRun.RunDataEntity.Histogram.ValueData ?? SelectedRun.RunDataEntity.Histogram.BinData
                .Select( Convert.ToDouble )
                .ToArray();
            // The null-coalescing operator binds more loosely than member access, so Select and
            // ToArray convert only BinData; ValueData, when present, is used as it is.
            HistogramDataViewModel.UpdateSeriesWith( yValues );
        }
    }
}
