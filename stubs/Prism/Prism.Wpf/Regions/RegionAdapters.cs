// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Prism.Ioc;

namespace Prism.Regions
{
    /// <summary>Shows the active view as Content; the first view added is activated when none is active.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// No check is made that the ContentControl is empty, so content it already has is replaced
        /// when a view becomes active. Prism throws InvalidOperationException when Content is
        /// already set or bound.
        /// </summary>
        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    region.Activate(e.NewItems[0]);
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>Shows every view as an item; the selected item is the active view, both ways.</summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// This stub never checks the host's ItemsSource, whereas Prism throws
        /// InvalidOperationException when adapting a Selector whose ItemsSource is set or bound.
        /// </summary>
        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (var view in e.NewItems)
                        regionTarget.Items.Add(view);
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                    foreach (var view in e.OldItems)
                        regionTarget.Items.Remove(view);
            };
            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    regionTarget.SelectedItem = e.NewItems[0];
                else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Contains(regionTarget.SelectedItem))
                    regionTarget.SelectedItem = null;
            };
            regionTarget.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != regionTarget)
                    return;
                foreach (var view in e.RemovedItems)
                    if (region.ActiveViews.Contains(view))
                        region.Deactivate(view);
                foreach (var view in e.AddedItems)
                    if (region.Views.Contains(view))
                        region.Activate(view);
            };
        }

        protected override IRegion CreateRegion() => new Region();
    }

    /// <summary>
    /// Hosts whose RegionName is set wait here until a region manager is found on them or above them in
    /// the logical or visual tree; then the adapter mapped to the host's type makes the region and the
    /// region is added to that manager.
    /// </summary>
    internal static class DelayedRegionCreation
    {
        private static readonly List<WeakReference> Pending = new List<WeakReference>();
        private static bool _creating;

        static DelayedRegionCreation()
        {
            RegionManager.UpdatingRegions += (s, e) => CreatePending();
        }

        public static void Add(DependencyObject host)
        {
            Pending.Add(new WeakReference(host));
            if (host is FrameworkElement element)
                element.Loaded += (s, e) => CreatePending();
        }

        private static void CreatePending()
        {
            if (_creating)
                return;
            _creating = true;
            try
            {
                bool created;
                do
                {
                    created = false;
                    foreach (var weak in Pending.ToList())
                    {
                        var host = weak.Target as DependencyObject;
                        var manager = host == null ? null : FindRegionManager(host);
                        if (host != null && manager == null)
                            continue;
                        Pending.Remove(weak);
                        if (host == null)
                            continue;
                        var adapter = ContainerLocator.Container.Resolve<RegionAdapterMappings>().GetMapping(host.GetType());
                        manager.Regions.Add(adapter.Initialize(host, RegionManager.GetRegionName(host)));
                        created = true;
                    }
                } while (created);
            }
            finally
            {
                _creating = false;
            }
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (var d = element; d != null; d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null))
            {
                var manager = RegionManager.GetRegionManager(d);
                if (manager != null)
                    return manager;
            }
            return null;
        }
    }
}
