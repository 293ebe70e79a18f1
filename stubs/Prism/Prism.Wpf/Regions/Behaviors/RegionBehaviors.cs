// Stand-in for Prism.Wpf (Prism.Regions.Behaviors), written from this project's callers.
using System;
using System.Collections.Specialized;
using Prism.Common;
using Prism.Navigation;

namespace Prism.Regions.Behaviors
{
    /// <summary>Sets IActiveAware.IsActive on a view and its view model as they enter or leave ActiveViews.</summary>
    public class RegionActiveAwareBehavior : RegionBehavior
    {
        public const string BehaviorKey = "ActiveAware";

        protected override void OnAttach() => Region.ActiveViews.CollectionChanged += OnActiveViewsChanged;

        private static void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                SetIsActive(e.NewItems, true);
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                SetIsActive(e.OldItems, false);
        }

        private static void SetIsActive(System.Collections.IList views, bool isActive)
        {
            foreach (var view in views)
                MvvmHelpers.ViewAndViewModelAction<IActiveAware>(view, a => a.IsActive = isActive);
        }
    }

    /// <summary>Removes a deactivated view from the region when it or its view model has KeepAlive false.</summary>
    public class RegionMemberLifetimeBehavior : RegionBehavior
    {
        public const string BehaviorKey = "RegionMemberLifetimeBehavior";

        protected override void OnAttach() => Region.ActiveViews.CollectionChanged += OnActiveViewsChanged;

        private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove)
                return;
            foreach (var view in e.OldItems)
            {
                var keepAlive = true;
                MvvmHelpers.ViewAndViewModelAction<IRegionMemberLifetime>(view, l => keepAlive &= l.KeepAlive);
                if (!keepAlive && Region.Views.Contains(view))
                    Region.Remove(view);
            }
        }
    }

    /// <summary>Calls IDestructible.Destroy on a view and its view model when the view leaves the region.</summary>
    public class DestructibleRegionBehavior : RegionBehavior
    {
        public const string BehaviorKey = "IDestructibleRegionBehavior";

        protected override void OnAttach() => Region.Views.CollectionChanged += OnViewsChanged;

        private static void OnViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove)
                return;
            foreach (var view in e.OldItems)
                MvvmHelpers.ViewAndViewModelAction<IDestructible>(view, d => d.Destroy());
        }
    }
}
