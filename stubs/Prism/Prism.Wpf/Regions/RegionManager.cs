// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Common;

namespace Prism.Regions
{
    /// <summary>
    /// Holds the regions by name and the views registered for them. Uses no PresentationFramework type:
    /// the attached properties only hand the host element to <see cref="DelayedRegionCreation"/>, which
    /// makes the region through the adapter mapped to the host's type once a region manager is found
    /// above the host (on UpdateRegions, on any region lookup, or when the host is loaded).
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), null);

        private readonly Dictionary<string, List<Func<object>>> _registeredViews = new Dictionary<string, List<Func<object>>>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        /// <summary>Raised by UpdateRegions, so hosts waiting for a region manager look again.</summary>
        public static event EventHandler UpdatingRegions;

        public IRegionCollection Regions { get; }

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        public static void UpdateRegions() => UpdatingRegions?.Invoke(null, EventArgs.Empty);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => DelayedRegionCreation.Add(d);

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        /// <summary>An unknown region name is no error: nothing is navigated.</summary>
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].RequestNavigate(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);
        }

        /// <summary>The view is made when the region is added, or at once when the region exists.</summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (!_registeredViews.TryGetValue(regionName, out var list))
                _registeredViews[regionName] = list = new List<Func<object>>();
            list.Add(getContentDelegate);
            if (Regions.ContainsRegionWithName(regionName))
                AddView(Regions[regionName], getContentDelegate);
            return this;
        }

        private void AutoPopulate(IRegion region)
        {
            if (_registeredViews.TryGetValue(region.Name, out var list))
                foreach (var getContent in list.ToList())
                    AddView(region, getContent);
        }

        private static void AddView(IRegion region, Func<object> getContent)
        {
            var view = getContent();
            MvvmHelpers.AutowireViewModel(view);
            region.Add(view);
        }

        /// <summary>A region added under a name already held replaces the old one (its host was left behind).</summary>
        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager _manager;
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager manager)
            {
                _manager = manager;
            }

            public IRegion this[string regionName]
            {
                get
                {
                    UpdateRegions();
                    if (!_regions.TryGetValue(regionName, out var region))
                        throw new KeyNotFoundException($"No region named '{regionName}' has been added.");
                    return region;
                }
            }

            public void Add(IRegion region)
            {
                _regions[region.Name] = region;
                _manager.AutoPopulate(region);
            }

            public bool ContainsRegionWithName(string regionName)
            {
                UpdateRegions();
                return _regions.ContainsKey(regionName);
            }
        }
    }
}
