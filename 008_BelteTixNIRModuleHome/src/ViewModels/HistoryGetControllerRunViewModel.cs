/*
 * Copies the run records stored on the controller into the SQL database and shows progress.
 * Initialize asks the controller for its run count on a worker thread, and a nonzero count shows
 * the upload command. The command starts a background loop that fetches runs one by one, converts
 * each to a RunData, saves it through SqlService and reports progress. Progress reports set
 * ProgressValue, which shows or hides the bar, and through ProgressVisibility enables or disables
 * the command, so only one upload runs at a time. Navigating away cancels a running upload.
 */
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Sql;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.ModuleHome.Localization;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static NLog.LogManager;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class HistoryGetControllerRunViewModel : BindableBase
    {
        #region fields
        private readonly HomeRabbitController _rabbitController;
        private readonly IEventAggregator _eventAggregator;
        private readonly SqlService _runsService;
        /// <summary>
        /// Each upload start takes a new token source, so a cancelled upload does not cancel the
        /// next one.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        private string _statusMsg;
        private double _progressValue;
        private int _recordCount;
        private Visibility _progressVisibility = Visibility.Hidden;
        private Visibility _uploadVisible = Visibility.Hidden;

        private static readonly NLog.Logger Log = GetCurrentClassLogger();
        #endregion

        #region properties
        public DelegateCommand UploadCmd { get; set; }

        /// <summary>
        /// Besides holding the count, this shows the upload button only for a count above zero, and
        /// it is the bound the upload loop runs to.
        /// </summary>
        public int RecordCount
        {
            get { return _recordCount;}
            private set
            {
                _recordCount = value;
                UploadVisible = RecordCount > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string StatusMsg
        {
            get { return _statusMsg; }
            set { SetProperty(ref _statusMsg, value); }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                SetProperty(ref _progressValue, value);
                // Any value below 100 shows the bar, and 100 or more collapses it. For example, 3
                // of 4 runs is 75 and visible, while 4 of 4 is 100 and collapsed.
                ProgressVisibility = value < 100 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility UploadVisible
        {
            get { return _uploadVisible; }
            set { SetProperty(ref _uploadVisible, value); }
        }

        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set
            {
                SetProperty(ref _progressVisibility, value);
                // Each visibility change makes the command query CanExecUploadRecords again, so
                // the command is disabled exactly while the bar is visible.
                UploadCmd.RaiseCanExecuteChanged();
            }
        }
        #endregion

        public HistoryGetControllerRunViewModel(HomeRabbitController rabbitController, IEventAggregator eventAggregator, SqlService runsService)
        {
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _runsService = runsService ?? throw new ArgumentNullException(nameof(runsService));

            UploadCmd = new DelegateCommand(StartUploadCmd, CanExecUploadRecords);
        }

        /// <summary>
        /// GetRunCount runs on a worker thread, and the assignments after the await run on the
        /// calling context. A failure is only logged, and RecordCount and the status text keep
        /// their earlier values.
        /// </summary>
        public async void Initialize()
        {
            try
            {
                RecordCount = await Task.Run(() => _rabbitController.GetRunCount());
                // The singular message is used only for exactly one run; zero and larger counts
                // use the plural message.
                if (RecordCount == 1)
                    StatusMsg = string.Format(Messages.AvailableReportCountMsgSingle, RecordCount);
                else
                    StatusMsg = string.Format(Messages.AvailableReportCountMsg, RecordCount);
            }
            catch (Exception e)
            {
                Log.Warn(e, "Unable to query controller for number of run records.");
            }
        }

        public void OnNavigatedFrom()
        {
            // Cancels only an upload that is still running, as CancelOperations checks.
            CancelOperations();
        }

        private bool CanExecUploadRecords()
        {
            return ProgressVisibility != Visibility.Visible;
        }

        private void StartUploadCmd()
        {
            // The Progress object is created on the calling thread, so UpdateUploadProgress runs
            // on that thread's context rather than on the upload worker.
            var progress = new Progress<ProgressState>(UpdateUploadProgress);
            // Showing the bar at 0% disables the command until this upload ends.
            ProgressValue = 0;
            _cancelTokenSource = new CancellationTokenSource();
            // The token goes to Task.Run as well as to the loop, so an upload cancelled before it
            // starts never runs.
            Task.Run(() => UploadRunRecords(progress, _cancelTokenSource.Token), _cancelTokenSource.Token);
        }

        /// <summary>
        /// A null from GetNextRun is not counted, so the loop asks again until RecordCount runs are
        /// saved or the token is cancelled.
        /// </summary>
        private void UploadRunRecords(IProgress<ProgressState> progress, CancellationToken token)
        {
            try
            {
                int count = 0;
                do
                {
                    // Cancellation is checked once per fetch, so a fetch and save already in
                    // progress finish first.
                    token.ThrowIfCancellationRequested();
                    var nextRun = _rabbitController.GetNextRun();
                    if (nextRun != null)
                    {
                        var dbRun = ConvertToDbEntity(nextRun);
                        _runsService.SaveToDb(dbRun);
                        count++;
                        // For example, with RecordCount 4, the second saved run reports 2 of 4,
                        // which shows 50 percent.
                        progress.Report(new ProgressState { MaxItems = RecordCount, Count = count, Item = dbRun });
                    }
                }
                while (count < RecordCount);

                // Zero hides the upload button once every run has been copied.
                RecordCount = 0;
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Upload runs operation cancelled.");

                // Reporting 1 of 1 gives 100 percent, which collapses the bar and enables the
                // command again; Item is left null.
                progress.Report(new ProgressState { MaxItems = 1, Count = 1 });
            }
            catch (Exception e)
            {
                // Published from the worker thread, so subscribers receive it on that thread
                // unless their subscription asks for another.
                _eventAggregator.GetEvent<HistoryExceptionRaisedEvent>().Publish(new HistoryExceptionRaisedEventArgs(e));
                // As on cancellation, 1 of 1 hides the bar and re-enables the command.
                progress.Report(new ProgressState { MaxItems = 1, Count = 1 });
            }
        }

        private void UpdateUploadProgress(ProgressState state)
        {
            // Converting to double first avoids integer division; for example, 1 of 3 gives 33.3
            // rather than 0.
            double percentComplete = Convert.ToDouble(state.Count) / state.MaxItems * 100;
            ProgressValue = percentComplete;
            StatusMsg = string.Format(Messages.UpdateRunReportProgressMsg, state.Count, state.MaxItems);

            // On cancellation or failure Item is null and no run is published.
            if (state.Item is RunData run)
                _eventAggregator.GetEvent<NewRunDataReadEvent>().Publish(new NewRunDataReadEventArgs(run));
        }

        private void CancelOperations()
        {
            // Cancels only while the bar is visible, which is while an upload is running.
            if (ProgressVisibility == Visibility.Visible)
            {
                Log.Debug("Cancel all tasks.");
                _cancelTokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Builds the database record. Setpoints, sample rate and the unit label come from the
        /// run's ProductData, while the counts, dates, labels and notes come from the run itself.
        /// </summary>
        private RunData ConvertToDbEntity(ControllerRun controllerRun)
        {
            var runData = new RunData
            {
                ProductName = controllerRun.ProductData.ProductLabel,
                DateStart = controllerRun.DateStart,
                DateEnd = controllerRun.DateEnd,
                ControllerName = controllerRun.ControllerName,
                HighHighSp = controllerRun.ProductData.HighHighSetpoint,
                HighSp = controllerRun.ProductData.HighSetpoint,
                LowSp = controllerRun.ProductData.LowSetpoint,
                LowLowSp = controllerRun.ProductData.LowLowSetpoint,
                LopLowSp = controllerRun.ProductData.LopLowSetpoint,
                LopHighSp = controllerRun.ProductData.LopHighSetpoint,
                HighHighCount = controllerRun.HighHighCount,
                HighCount = controllerRun.HighCount,
                LowCount = controllerRun.LowCount,
                LowLowCount = controllerRun.LowLowCount,
                LopCount = controllerRun.LopCount,
                HistogramDeltaTime = controllerRun.ProductData.SampleRate,
                UnitOfMeasure = controllerRun.ProductData.UnitOfMeasureLabel,
                Optional1Label = controllerRun.OptLabel1,
                Optional2Label = controllerRun.OptLabel2,
                Optional3Label = controllerRun.OptLabel3,
                Note1 = controllerRun.Note1,
                Note2 = controllerRun.Note2
            };
            // With actual data the bins are passed as they are. Otherwise each bin is converted
            // with Convert.ToInt32 first. Both branches take the ceiling and floor from the
            // product's scaled range.
            if (controllerRun.IsActualData)
            {
                runData.Histogram = new HistogramEntity(controllerRun.McBins)
                {
                    Ceiling = controllerRun.ProductData.MaxScaledValue,
                    Floor = controllerRun.ProductData.MinScaledValue
                };
            }
            else
            {
                int[] vBins = controllerRun.McBins.Select(Convert.ToInt32).ToArray();
                runData.Histogram = new HistogramEntity(vBins)
                {
                    Ceiling = controllerRun.ProductData.MaxScaledValue,
                    Floor = controllerRun.ProductData.MinScaledValue
                };
            }
            return runData;
        }
    }

    /// <summary>
    /// Carries one upload progress step. Item is the saved RunData, or null for the final 1 of 1
    /// report after a cancellation or failure.
    /// </summary>
    public class ProgressState
    {
        public object Item { get; set; }
        public int MaxItems { get; set; }
        public int Count { get; set; }
    }

}
