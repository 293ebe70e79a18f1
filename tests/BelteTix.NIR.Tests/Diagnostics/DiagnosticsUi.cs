using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Interfaces;
using BelteTix.FlyoutManager.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Regions.Behaviors;
using Prism.Unity;

namespace BelteTix.NIR.Tests.Diagnostics
{
    /// <summary>
    /// What the App gives the diagnostics module: the event aggregator, the region manager with
    /// the flyout region, the flyout manager, and the container that resolves a view per
    /// navigation name. Views are WPF controls, which Mono cannot load, so a
    /// <see cref="View{TViewModel}"/> stands in for each.
    /// </summary>
    internal sealed class DiagnosticsUi
    {
        private readonly UnityContainerExtension _container = new UnityContainerExtension();

        public DiagnosticsUi()
        {
            _container.RegisterInstance(typeof(IEventAggregator), Events);
            ContainerLocator.SetContainerExtension(() => _container);
            Flyouts = new BelteTix.FlyoutManager.Models.FlyoutManager(RegionManager);
            AddRegion(new Region(), FlyoutRegionNames.FlyoutRegion);
        }

        public EventAggregator Events { get; } = new EventAggregator();

        public RegionManager RegionManager { get; } = new RegionManager();

        public IFlyoutManager Flyouts { get; }

        /// <summary>
        /// Adds the region with the behaviours the App gives every region: active-aware view
        /// models, and views that are not kept alive dropped once deactivated.
        /// </summary>
        public IRegion AddRegion(Region region, string name)
        {
            region.Name = name;
            region.Behaviors.Add(RegionActiveAwareBehavior.BehaviorKey, new RegionActiveAwareBehavior());
            region.Behaviors.Add(RegionMemberLifetimeBehavior.BehaviorKey, new RegionMemberLifetimeBehavior());
            RegionManager.Regions.Add(region);
            return region;
        }

        public void RegisterForNavigation<TViewModel>(string name) => _container.Register(typeof(object), typeof(View<TViewModel>), name);

        public T OpenFlyout<T>() where T : FlyoutBase
            => RegionManager.Regions[FlyoutRegionNames.FlyoutRegion].ActiveViews.Select(v => ((IView)v).DataContext).OfType<T>().SingleOrDefault();
    }

    internal interface IView
    {
        object DataContext { get; }
    }

    public class View<TViewModel> : IView
    {
        public View(TViewModel viewModel) => DataContext = viewModel;

        public object DataContext { get; set; }
    }

    /// <summary>
    /// Runs the continuations of the view models' asynchronous loads one at a time on the test's
    /// thread, as the UI thread runs them in the App.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));

        /// <summary>
        /// Does the action here, then runs what it posts until the condition holds and nothing
        /// more has come for a moment.
        /// </summary>
        public void Run(Action action, Func<bool> done)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (true)
                {
                    if (_work.TryTake(out var work, 300))
                        work();
                    else if (done())
                        return;
                    else if (DateTime.UtcNow > deadline)
                        throw new TimeoutException("The view model did not finish loading.");
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
