/*
 * Prism region behavior that disposes views as they leave a region. When attached, it watches the
 * region's Views collection. On each removal or replacement, it calls Dispose on the old view and,
 * through MvvmHelpers, on its view model, wherever either implements IDisposable.
 */
using System;
using System.Collections.Specialized;
using Prism.Common;
using Prism.Regions;

namespace BelteTix.NIR.Core.RegionBehaviors
{
    public class DisposeClosedViewsBehavior : RegionBehavior
    {
        public const string BehaviorKey = "DisposableRegion";

        protected override void OnAttach()
        {
            Region.Views.CollectionChanged += Views_CollectionChanged;
        }

        private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add, Move and Reset are ignored, so a Reset notification disposes nothing.
            if (e.Action != NotifyCollectionChangedAction.Remove && e.Action != NotifyCollectionChangedAction.Replace)
                return;

            foreach (var item in e.OldItems)
            {
                MvvmHelpers.ViewAndViewModelAction<IDisposable>(item, d => d.Dispose());
            }
        }
    }
}
