using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Core.Logs;
using BelteTix.NIR.ModuleDiagnostics.Models;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    /// <summary>
    /// ViewModel for <see cref="Views.AppLogsFilter"/>.
    /// </summary>
    public class AppLogsFilterViewModel : FlyoutBase
    {
        #region Fields.

        private readonly IEventAggregator _eventAggregator;

        private ObservableCollection<AppLogsFilterModel> _categories = new ObservableCollection<AppLogsFilterModel>();
        private ObservableCollection<AppLogsFilterModel> _levels = new ObservableCollection<AppLogsFilterModel>();

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="eventAggregator">The publish/subscribe event aggregator.</param>
        public AppLogsFilterViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            FilterCmd = new DelegateCommand(ApplyFilter);

            // The level names are the Priority names in upper case, as the log target writes them
            // to the Loglevel column that the filter matches.
            Levels = new ObservableCollection<AppLogsFilterModel>
            {
                new AppLogsFilterModel { CategoryName = Priority.Trace.ToString().ToUpperInvariant() },
                new AppLogsFilterModel { CategoryName = Priority.Debug.ToString().ToUpperInvariant() },
                new AppLogsFilterModel { CategoryName = Priority.Info.ToString().ToUpperInvariant() },
                new AppLogsFilterModel { CategoryName = Priority.Warn.ToString().ToUpperInvariant() },
                new AppLogsFilterModel { CategoryName = Priority.Error.ToString().ToUpperInvariant() },
                new AppLogsFilterModel { CategoryName = Priority.Fatal.ToString().ToUpperInvariant() },
            };

            Categories = new ObservableCollection<AppLogsFilterModel>();
            // One entry for each LogClassification name, so a value added to that type appears
            // here with no change in this class.
            foreach (var category in Enum.GetNames(typeof(LogClassification)))
            {
                Categories.Add(new AppLogsFilterModel { CategoryName = category });
            }
        }

        /// <summary>
        /// Publishes only the selected entries; an empty array for a group is sent as is, and its
        /// meaning is left to the subscriber.
        /// </summary>
        private void ApplyFilter()
        {
            // Get selections from UI.
            var selectedCategories = Categories.Where(x => x.IsSelected).ToArray();
            var selectedLevels = Levels.Where(x => x.IsSelected).ToArray();

            // Fire event to update logs.
            _eventAggregator.GetEvent<FilterAppLogsEvent>().Publish(new FilterAppLogsArg(selectedCategories, selectedLevels));
        }

        /// <summary>
        /// Applies the selected filter to the logs.
        /// </summary>
        public DelegateCommand FilterCmd { get; set; }

        /// <summary>
        /// A list of log categories and whether or not they're selected.
        /// </summary>
        public ObservableCollection<AppLogsFilterModel> Categories
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }

        /// <summary>
        /// A list of log levels and whether or not they're selected.
        /// </summary>
        public ObservableCollection<AppLogsFilterModel> Levels
        {
            get => _levels;
            set => SetProperty(ref _levels, value);
        }

        protected override void OnOpening(FlyoutParameters flyoutParameters)
        {
            // These settings are applied on every opening, before the base class handles the
            // parameters.
            Position = FlyoutPosition.Right;
            IsModal = false;
            IsPinned = false;
            Header = "Filter Logs";

            base.OnOpening(flyoutParameters);
        }
    }
}
