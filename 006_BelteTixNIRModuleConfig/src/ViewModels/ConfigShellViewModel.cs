/*
 * Shell for the configuration area, the host around its regions. On activation it publishes the
 * shell title through NewModuleShownEvent. On deactivation it deactivates every active view in the
 * main configuration region. Destroy passes the destroy call on to every view and view model in
 * each configuration region that exists.
 */
using BelteTix.NIR.Core;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using System;
using System.Linq;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ConfigShellViewModel : BindableBase, IActiveAware, IRegionMemberLifetime, IDestructible
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private bool _isActive;

        public ConfigShellViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                IsActiveChanged?.Invoke(this, new EventArgs());
                if (IsActive)
                {
                    _eventAggregator.GetEvent<NewModuleShownEvent>().Publish(Localization.Messages.TitleConfigurationShell);
                }
                else
                {
                    // The views are copied into a list first because Deactivate changes
                    // ActiveViews while the loop runs.
                    foreach (var view in _regionManager.Regions[ConfigRegionNames.ConfigMainRegion].ActiveViews.ToList())
                    {
                        _regionManager.Regions[ConfigRegionNames.ConfigMainRegion].Deactivate(view);
                    }
                }
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Not kept alive, so Prism removes the shell from its region once it is deactivated.
        /// </summary>
        public bool KeepAlive => false;

        public void Destroy()
        {
            foreach (var region in ConfigRegionNames.Regions)
            {
                // Regions that have not been created are skipped.
                if (_regionManager.Regions.ContainsRegionWithName(region))
                {
                    foreach (var view in _regionManager.Regions[region].Views)
                    {
                        // Calls Destroy on the view and on its DataContext, wherever either one
                        // implements IDestructible.
                        MvvmHelpers.ViewAndViewModelAction<IDestructible>(view, d => d.Destroy());
                    }
                }
            }
        }
    }
}
