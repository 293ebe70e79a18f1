using BelteTix.FlyoutManager.Models;

namespace BelteTix.FlyoutManager.Interfaces
{
    public interface IFlyoutManager
    {
        /// <summary>
        /// Navigates the region to the view registered for navigation under viewName, and hands the
        /// parameters to its view model's OnOpening, which opens the flyout.
        /// </summary>
        void OpenFlyoutViaNavService(string regionName, string viewName, FlyoutParameters flyoutParameters);
    }
}
