// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Prism.Common;
using Prism.Ioc;

namespace Prism.Regions
{
    /// <summary>Enumerates its live items: a caller that deactivates or removes views while enumerating walks a copy.</summary>
    internal sealed class ViewsCollection : IViewsCollection
    {
        private readonly List<object> _items = new List<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value) => _items.Contains(value);

        internal void Add(object item)
        {
            _items.Add(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.Count - 1));
        }

        internal void Remove(object item)
        {
            var index = _items.IndexOf(item);
            if (index < 0)
                return;
            _items.RemoveAt(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public IEnumerator<object> GetEnumerator() => _items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Holds views and the active ones. Navigation is synchronous unless a confirming view answers later:
    /// active views confirm (IConfirmNavigationRequest), get OnNavigatedFrom, the target (an existing view
    /// of the name that accepts IsNavigationTarget, else one resolved from the container by name) is
    /// added and activated, then gets OnNavigatedTo.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new ViewsCollection();
        private readonly ViewsCollection _activeViews = new ViewsCollection();
        private int _navigationSequence;

        public Region()
        {
            Behaviors = new RegionBehaviorCollection(this);
        }

        public string Name { get; set; }

        public IViewsCollection Views => _views;

        public IViewsCollection ActiveViews => _activeViews;

        public IRegionBehaviorCollection Behaviors { get; }

        /// <summary>
        /// Adding a view the region already holds appends it again in this stub, unlike Prism,
        /// which throws InvalidOperationException.
        /// </summary>
        public void Add(object view) => _views.Add(view);

        /// <summary>
        /// Removing a view the region does not hold does nothing here, while Prism throws
        /// ArgumentException.
        /// </summary>
        public virtual void Remove(object view)
        {
            if (_activeViews.Contains(view))
                Deactivate(view);
            _views.Remove(view);
        }

        /// <summary>
        /// A view that is not in Views is still made active in this stub, while Prism throws
        /// ArgumentException for it.
        /// </summary>
        public virtual void Activate(object view)
        {
            if (!_activeViews.Contains(view))
                _activeViews.Add(view);
        }

        public virtual void Deactivate(object view) => _activeViews.Remove(view);

        public void RequestNavigate(Uri target, NavigationParameters navigationParameters)
        {
            var sequence = ++_navigationSequence;
            var context = new NavigationContext(target, navigationParameters);
            var confirmers = new Queue<IConfirmNavigationRequest>();
            foreach (var view in ActiveViews)
                MvvmHelpers.ViewAndViewModelAction<IConfirmNavigationRequest>(view, confirmers.Enqueue);
            Confirm(confirmers, context, sequence);
        }

        private void Confirm(Queue<IConfirmNavigationRequest> confirmers, NavigationContext context, int sequence)
        {
            if (confirmers.Count == 0)
            {
                ExecuteNavigation(context);
                return;
            }
            confirmers.Dequeue().ConfirmNavigationRequest(context, canNavigate =>
            {
                if (canNavigate && sequence == _navigationSequence)
                    Confirm(confirmers, context, sequence);
            });
        }

        private void ExecuteNavigation(NavigationContext context)
        {
            foreach (var view in ActiveViews)
                MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => n.OnNavigatedFrom(context));

            // The whole original string is taken as the target name, so a query such as ?id=1
            // stays in it and no view type matches. Prism drops the query first.
            var name = context.Uri.OriginalString;
            var target = Views.FirstOrDefault(v => (v.GetType().Name == name || v.GetType().FullName == name)
                && (MvvmHelpers.GetImplementerFromViewOrViewModel<INavigationAware>(v)?.IsNavigationTarget(context) ?? true));
            if (target == null)
            {
                target = ContainerLocator.Container.Resolve<object>(name);
                MvvmHelpers.AutowireViewModel(target);
                Add(target);
            }
            Activate(target);
            MvvmHelpers.ViewAndViewModelAction<INavigationAware>(target, n => n.OnNavigatedTo(context));
        }
    }

    /// <summary>At most one active view: activating one deactivates the current one first.</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var active in ActiveViews.Where(v => v != view).ToList())
                Deactivate(active);
            base.Activate(view);
        }
    }
}
