/*
 * Hosts a Prism region in a MahApps HamburgerMenu, whose content is the single view the region
 * keeps active.
 */
using System.Linq;
using MahApps.Metro.Controls;
using Prism.Regions;

namespace BelteTix.NIR
{
    /// <summary>
    /// The menu's content is the region's one active view.
    /// </summary>
    public class HamburgerMenuRegionAdapter : RegionAdapterBase<HamburgerMenu>
    {
        public HamburgerMenuRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, HamburgerMenu regionTarget)
        {
            // Runs on every change to the active views; when no view is active, the content
            // becomes null.
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }
}
