/*
 * Resolves home module classes from a Unity container holding one EventAggregator, RegionManager
 * and NirControllerContext, and runs them against the Device. It checks menu navigation, the
 * shell's lifetime handling, product writes and reads, run-info display and version caching. The
 * constructor starts the Device, registers the shared instances and points ContainerLocator at
 * this container. It also adds the main region that pages are navigated into. Small Page
 * subclasses stand as the navigable views, and LiveHistogram throws from its constructor to model
 * a page that cannot be built.
 */
using System;
using System.Linq;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleHome;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.ModuleHome.PubSubEvents;
using BelteTix.NIR.ModuleHome.ViewModels;
using NirDevice;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Regions;
using Prism.Unity;
using Xunit;

namespace BelteTix.NIR.Tests.Home
{
    /// <summary>
    /// The home module's classes as the App joins them: built by the Unity container from the
    /// real event aggregator, region manager and controller context, against the device stand-in.
    /// The page view models that hold WPF UI types cannot load under Mono; their jobs are tested
    /// through the controller and the panels they feed.
    /// </summary>
    [Collection("NirDevice")]
    public class HomeModuleTests : IDisposable
    {
        // The registered pages, by the names the menu navigates to; the real views cannot load here.
        private class Page { public object DataContext { get; set; } }
        private class LiveSpc : Page { }
        private class ReportSummary : Page { }
        private class LiveHistogram : Page { public LiveHistogram() => throw new InvalidOperationException("no view"); }
        /// <summary>
        /// Records Destroy, so the shell test can see that destroying the shell reaches its pages'
        /// view models through DataContext.
        /// </summary>
        private class PageViewModel : IDestructible { public bool IsDestroyed; public void Destroy() => IsDestroyed = true; }

        private readonly Device _device = new Device();
        private readonly UnityContainerExtension _container = new UnityContainerExtension();
        private readonly EventAggregator _events = new EventAggregator();
        private readonly RegionManager _regions = new RegionManager();
        private readonly NirControllerContext _context = new NirControllerContext(new Connection("127.0.0.1", 2000));

        public HomeModuleTests()
        {
            _device.Start();
            _container.RegisterInstance<IEventAggregator>(_events);
            _container.RegisterInstance<IRegionManager>(_regions);
            _container.RegisterInstance<INirControllerContext>(_context);
            // Prism region navigation resolves views through ContainerLocator, so it is pointed at
            // this container.
            ContainerLocator.SetContainerExtension(() => _container);
            // A SingleActiveRegion keeps at most one active view, which is why the tests can use
            // Assert.Single on ActiveViews.
            _regions.Regions.Add(new SingleActiveRegion { Name = HomeRegionNames.HomeMainRegion });
        }

        public void Dispose() => _device.Dispose();

        private IRegion MainRegion => _regions.Regions[HomeRegionNames.HomeMainRegion];

        [Fact]
        public void MenuNavigatesTheMainRegionAndReportsAPageThatCannotBeBuilt()
        {
            _container.RegisterForNavigation<LiveSpc>();
            _container.RegisterForNavigation<ReportSummary>();
            _container.RegisterForNavigation<LiveHistogram>();
            ExceptionRaisedEventArgs raised = null;
            _events.GetEvent<ExceptionRaisedEvent>().Subscribe(e => raised = e);
            var menu = _container.Resolve<LiveMenuViewModel>();

            menu.NavigateCommandMainRegion.Execute("LiveSpc");
            Assert.IsType<LiveSpc>(Assert.Single(MainRegion.ActiveViews));
            menu.NavigateCommandMainRegion.Execute("ReportSummary");
            // A blank name is ignored: the active view stays ReportSummary and no exception is
            // raised.
            menu.NavigateCommandMainRegion.Execute(" ");
            Assert.IsType<ReportSummary>(Assert.Single(MainRegion.ActiveViews));
            Assert.Null(raised);

            // Building LiveHistogram throws. The failure is published as ExceptionRaisedEvent
            // instead of escaping Execute, and ReportSummary stays active.
            menu.NavigateCommandMainRegion.Execute("LiveHistogram");
            Assert.NotNull(raised);
            Assert.IsType<ReportSummary>(Assert.Single(MainRegion.ActiveViews));
        }

        [Fact]
        public void ShellTitlesTheWindowThenStopsAndDestroysItsPages()
        {
            string title = null;
            _events.GetEvent<NewModuleShownEvent>().Subscribe(t => title = t);
            // The page's DataContext carries the IDestructible view model that the shell's Destroy
            // should reach.
            var page = new Page { DataContext = new PageViewModel() };
            MainRegion.Add(page);
            MainRegion.Activate(page);
            var shell = _container.Resolve<HomeShellViewModel>();

            // Activating publishes the shell's title through NewModuleShownEvent, and deactivating
            // leaves no active view in the main region.
            shell.IsActive = true;
            Assert.Equal("Live Data Shell", title);
            shell.IsActive = false;
            Assert.Empty(MainRegion.ActiveViews);
            shell.Destroy();
            Assert.True(((PageViewModel)page.DataContext).IsDestroyed);
        }

        [Fact]
        public void ChangeProductWritesTheActiveProductThatTheLivePagesReadBack()
        {
            // Products are written at indices 0 to 2 with MaxScaledValue 10, 20 and 30.
            // ReadControllerSysVar then returns the ProductCount of 3 that bounds the read-back.
            var labels = new[] { "Oats", "Rye", "Wheat" };
            for (byte i = 0; i < labels.Length; i++)
                _context.UpdateProductAt(i, new ProductData { ProductLabel = labels[i], MaxScaledValue = 10 * (i + 1) });
            _context.WriteSystemVariables(new SystemVariables { ProductCount = 3 });
            var controller = _container.Resolve<HomeRabbitController>();

            var products = controller.ReadControllerProducts(controller.ReadControllerSysVar().ProductCount);
            Assert.Equal(labels, products.Select(p => p.ProductLabel));
            // Selecting products[2] makes index 2 active, so the current product reads back as
            // Wheat with 10 * (2 + 1) = 30. The option indices 4 and 255 are stored as given.
            controller.WriteControllerActiveProductSettings(new ActiveProductArgs { ProductIndex = products[2].Index, Option1LabelIndex = 4, Option2LabelIndex = 255 });

            var current = controller.ReadCurrentProduct();
            Assert.Equal(("Wheat", 30.0), (current.ProductLabel, current.MaxScaledValue));
            Assert.NotNull(current.HostStatusByte1);
            Assert.Equal((2, 4, 255), (_context.GetActiveProduct().ProductIndex, _context.GetActiveProduct().Option1LabelIndex, _context.GetActiveProduct().Option2LabelIndex));
        }

        [Fact]
        public void RunInfoReadOnTheFirstTickFillsTheCurrentRunPanel()
        {
            // Fills the 0x54 reply that ReadCurrentRunInfoData parses into the start time and the
            // first option's title and value.
            _device.Preset("54 1=18 03 0F 0A 1E 6=47 72 61 64 65 18=41 31");
            var panel = _container.Resolve<CurrentRunInfoViewModel>();
            var info = _container.Resolve<HomeRabbitController>().ReadCurrentRunInfoData();

            _events.GetEvent<NewRunInfoDataEvent>().Publish(new RunInfoChangedPayload(info, this));
            Assert.Equal((new DateTime(2024, 3, 15, 10, 30, 0), "Grade", "A1"), (panel.StartDateTime, panel.Opt1Title, panel.Opt1Value));

            // The second payload sets only StartDate, so the panel takes the new date but keeps
            // the earlier option title and value.
            _events.GetEvent<NewRunInfoDataEvent>().Publish(new RunInfoChangedPayload(new CurrentRunInfo { StartDate = new DateTime(2024, 4, 1) }, this));
            Assert.Equal((new DateTime(2024, 4, 1), "Grade", "A1"), (panel.StartDateTime, panel.Opt1Title, panel.Opt1Value));
        }

        [Fact]
        public void AnOfflineControllerThrowsAndTheVersionIsKeptUntilTheConnectionChanges()
        {
            // With the Device stopped, both a read and the Version getter throw
            // ControllerException.
            _device.Stop();
            var controller = _container.Resolve<HomeRabbitController>();
            Assert.Throws<ControllerException>(() => controller.ReadCurrentProduct());
            Assert.Throws<ControllerException>(() => controller.Version);

            _device.Start();
            Assert.Equal(1.49, controller.Version.Version);
            // Once read, the version is kept, so with the Device stopped again it still reports
            // 1.49.
            _device.Stop();
            Assert.Equal(1.49, controller.Version.Version);

            _device.Start();
            // The preset makes the version reply 01 32, that is 1 and 0x32 = 50, read as 1.50.
            // Publishing ControllerConnectionChangedEvent drops the kept version, so the next get
            // reads it again.
            _device.Preset("31 1=01 32");
            _events.GetEvent<ControllerConnectionChangedEvent>().Publish(new ControllerConnectionChangedEvent.ConnectionSettings("localhost", 2000));
            Assert.Equal(1.50, controller.Version.Version);
        }
    }
}
