/*
 * Supplies the live page's tallies and run info from either the whole current run or the sample,
 * depending on IsAllSelected, and lets the user clear the sample tally.
 */
using System;
using NLog;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.ModuleHome.Localization;
using BelteTix.NIR.ModuleHome.Properties;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using BelteTix.WpfUserControls.Models;
using BelteTix.WpfUserControls.PubSubEvents;
using BelteTix.WpfUserControls.ViewModels;


namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class LiveHistogramViewModel : HistogramViewModelBase
    {
        /// <summary>
        /// Keeps its own reference because the base holds its controller privately.
        /// </summary>
        private readonly HomeRabbitController _rabbitController;
        private bool _isSampleSelected;
        /// <summary>
        /// Starts true, so polling reads whole-run data until the view changes the selection.
        /// </summary>
        private bool _isAllSelected = true;



        public LiveHistogramViewModel(IRegionManager regionManager,
            IEventAggregator eventAggregator, HomeRabbitController rabbitController, IContainerProvider provider)
            : base(regionManager, eventAggregator, rabbitController, provider)
        {
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            // Clearing is enabled only while the sample is selected; the IsSampleSelected setter
            // re-evaluates this through RaiseCanExecuteChanged.
            ClearSampleCmd = new DelegateCommand(ClearHistogram, () => _isSampleSelected);
        }

        public DelegateCommand ClearSampleCmd { get; }

        public bool IsSampleSelected
        {
            get => _isSampleSelected;
            set => SetProperty(ref _isSampleSelected, value, ClearSampleCmd.RaiseCanExecuteChanged);
        }

        public bool IsAllSelected
        {
            get => _isAllSelected;
            set => SetProperty(ref _isAllSelected, value);
        }



        protected override TallyData ReadTallyData()
        {
            // Evaluated on every poll, so a change of selection takes effect on the next tick.
            return IsAllSelected ? _rabbitController.ReadCurrentTally() : _rabbitController.ReadSampleTally();
        }

        protected override CurrentRunInfo ReadRunInfo()
        {
            // The base calls this once per instance, so the selection at the first poll decides
            // which run info is shown.
            return IsAllSelected ? _rabbitController.ReadCurrentRunInfoData() : _rabbitController.ReadSampleRunInfoData();
        }



        private void ClearHistogram()
        {
            try
            {
                _rabbitController.ClearSampleTally();
            }
            catch (Exception ex)
            {
                // A failed clear is reported through ExceptionRaisedEvent instead of escaping the
                // command.
                EventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(ex));
            }
        }
    }
}
