/*
 * Backs a right-side, non-modal flyout where the user ticks alarm categories and severity levels.
 * The filter command collects the ticked entries and broadcasts them as a FilterAlarmsEvent
 * through the event aggregator. Category entries are built from the AlarmCategory enum names at
 * construction. Levels are a fixed list of four. Listeners receive only the selected entries, so
 * an empty selection publishes empty arrays.
 */
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.ModuleDiagnostics.Models;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class AlarmFilterViewModel : FlyoutBase
    {
        private readonly IEventAggregator _eventAggregator;
        private ObservableCollection<AlarmFilterModel> _categories = new();
        private ObservableCollection<AlarmFilterModel> _levels = new();
        public AlarmFilterViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            FilterCmd = new DelegateCommand(ApplyFilter);
            // Severity entries are listed in fixed order from Critical to Information, not taken
            // from the enum, so a new AlarmLevel value needs adding here.
            Levels = new ObservableCollection<AlarmFilterModel>
            {
                new AlarmFilterModel{ CategoryName = AlarmLevel.Critical.ToString() },
                new AlarmFilterModel{ CategoryName = AlarmLevel.Error.ToString() },
                new AlarmFilterModel{ CategoryName = AlarmLevel.Warning.ToString() },
                new AlarmFilterModel{ CategoryName = AlarmLevel.Information.ToString() }
            };

            Categories = new ObservableCollection<AlarmFilterModel>();
            // Enum.GetNames returns the names sorted by their underlying values, so the list
            // follows value order, not spelling.
            foreach (string item in Enum.GetNames(typeof(AlarmCategory)))
            {
                Categories.Add(new AlarmFilterModel { CategoryName = item });
            }
        }

        private void ApplyFilter()
        {
            // Only ticked entries are kept. ToArray gives new arrays, so later edits to the
            // collections don't change what was published, though the entries are the same
            // objects.
            AlarmFilterModel[] categories = Categories.Where(x => x.IsSelected == true).ToArray();
            AlarmFilterModel[] levels = Levels.Where(x => x.IsSelected == true).ToArray();
            _eventAggregator.GetEvent<FilterAlarmsEvent>().Publish(new FilterAlarmsArg(categories, levels));
        }

        #region Properties

        public DelegateCommand FilterCmd { get; set; }
        public ObservableCollection<AlarmFilterModel> Categories
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }
        public ObservableCollection<AlarmFilterModel> Levels
        {
            get => _levels;
            set => SetProperty(ref _levels, value);
        }

        #endregion

        #region Flyout Overrides

        protected override void OnOpening(FlyoutParameters flyoutParameters)
        {
            // Flyout settings are set here, before the base OnOpening runs, which receives the
            // caller's parameters unchanged.
            Position = FlyoutPosition.Right;
            IsModal = false;
            IsPinned = false;
            Header = "Filter Alarms";
            base.OnOpening(flyoutParameters);
        }

        #endregion
    }
}
