/*
 * Acts as the home shell's view model: it announces its title when activated and tears down the
 * views it hosts. On deactivation it deactivates every active view in the home main region.
 * Destroy calls Destroy on each view and view model that implements IDestructible in those home
 * regions the region manager currently holds.
 */
using System;
using System.Linq;
using NLog;
using Prism;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleHome.Localization;
using BelteTix.NIR.ModuleHome.Controllers;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class HomeShellViewModel : BindableBase, IActiveAware, IRegionMemberLifetime, IDestructible
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        private bool _isActive;

        public HomeShellViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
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
                // IsActiveChanged is raised before the title is published or the sub views are
                // deactivated.
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
                if (_isActive)
                {
                    // Inform the main viewmodel to change the text on the form.
                    _eventAggregator.GetEvent<NewModuleShownEvent>().Publish(Messages.TitleLiveShell);
                }
                else
                {
                    // The window is no longer active, deactivate sub regions
                    foreach (var view in _regionManager.Regions[HomeRegionNames.HomeMainRegion].ActiveViews.ToList())
                    {
                        _regionManager.Regions[HomeRegionNames.HomeMainRegion].Deactivate(view);
                    }
                }
            }
        }
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// False lets Prism remove this view from its region when navigation leaves it, rather than
        /// keeping it alive.
        /// </summary>
        public bool KeepAlive => false;

        public void Destroy()
        {
            foreach (var region in HomeRegionNames.Regions)
            {
                // We need to see if the shell has regions - if so, let's close views in those regions.
                if (_regionManager.Regions.ContainsRegionWithName(region))
                {
                    foreach (var view in _regionManager.Regions[region].Views)
                    {
                        // Calls Destroy on the view and on its data context, for whichever of them
                        // implements IDestructible.
                        Prism.Common.MvvmHelpers.ViewAndViewModelAction<IDestructible>(view, x => x.Destroy());
                    }
                }
            }
        }
    }
}
