/*
 * Opens flyouts through Prism region navigation, sending the flyout parameters under ParametersKey
 * for FlyoutBase to read when navigated to, then gives each active flyout in the region a Closed
 * action that deactivates its view.
 */
using System;
using BelteTix.FlyoutManager.Interfaces;
using Prism.Common;
using Prism.Regions;

namespace BelteTix.FlyoutManager.Models
{
    /// <summary>
    /// Opens flyouts by region navigation; the flyout parameters travel in the navigation
    /// parameters under <see cref="ParametersKey"/>.
    /// </summary>
    public class FlyoutManager : IFlyoutManager
    {
        /// <summary>
        /// FlyoutBase reads the parameters back under this same key.
        /// </summary>
        internal const string ParametersKey = "FlyoutParameters";
        private readonly IRegionManager _regionManager;

        public FlyoutManager(IRegionManager regionManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }

        public void OpenFlyoutViaNavService(string regionName, string viewName, FlyoutParameters flyoutParameters)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(ParametersKey, flyoutParameters);
            _regionManager.RequestNavigate(regionName, viewName, navigationParameters);

            // An unknown region navigates nothing.
            if (!_regionManager.Regions.ContainsRegionWithName(regionName))
                return;
            var region = _regionManager.Regions[regionName];
            // Every active flyout view in the region gets a fresh Closed action, not only the one
            // just opened.
            foreach (var view in region.ActiveViews)
            {
                // Views whose own type or DataContext is not a FlyoutBase are skipped.
                if (MvvmHelpers.GetImplementerFromViewOrViewModel<FlyoutBase>(view) is FlyoutBase flyout)
                    flyout.Closed = () => region.Deactivate(view);
            }
        }
    }
}
