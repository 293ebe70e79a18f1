// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionBehaviorCollection Behaviors { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        void RequestNavigate(Uri target, NavigationParameters navigationParameters);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);

        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri, NavigationParameters navigationParameters)
        {
            Uri = uri;
            // This stub does not add query-string values in the Uri to Parameters, unlike Prism,
            // whose NavigationContext merges them in.
            Parameters = navigationParameters ?? new NavigationParameters();
        }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public object this[string key] => _entries.Find(e => e.Key == key).Value;

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
    }
}
