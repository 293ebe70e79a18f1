/*
 * Checks that DisposeClosedViewsBehavior, added to a Prism Region, disposes the view model behind
 * a view's DataContext when that view is removed, and leaves views still in the region alone.
 */
using System;
using BelteTix.NIR.Core.RegionBehaviors;
using Prism.Regions;
using Xunit;

namespace BelteTix.NIR.Tests.Core
{
    public class DisposeClosedViewsBehaviorTests
    {
        private class ViewModel : IDisposable
        {
            public bool IsDisposed { get; private set; }

            public void Dispose() => IsDisposed = true;
        }

        /// <summary>
        /// A plain object with a DataContext property is enough for the behavior to reach the view
        /// model.
        /// </summary>
        private class View
        {
            public object DataContext { get; set; }
        }

        [Fact]
        public void RemovedViewHasItsViewModelDisposed()
        {
            var region = new Region();
            region.Behaviors.Add(DisposeClosedViewsBehavior.BehaviorKey, new DisposeClosedViewsBehavior());
            var kept = new ViewModel();
            var closed = new ViewModel();
            region.Add(new View { DataContext = kept });
            var closedView = new View { DataContext = closed };
            region.Add(closedView);

            region.Remove(closedView);

            Assert.True(closed.IsDisposed);
            Assert.False(kept.IsDisposed);
        }
    }
}
