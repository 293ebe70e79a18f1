/*
 * Checks the configuration shell and menu against a Prism RegionManager holding one
 * SingleActiveRegion for the main configuration area, with a plain Page class registered for
 * navigation as SystemSetup. Activating the shell publishes its title, the menu navigates the
 * region, a blank target changes nothing, and deactivating the shell empties the region.
 */
using System.Linq;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleConfig;
using BelteTix.NIR.ModuleConfig.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Xunit;

namespace BelteTix.NIR.Tests.Config
{
    public class ConfigShellTests
    {
        private class Page
        {
            public object DataContext { get; set; }
        }

        [Fact]
        public void MenuNavigatesConfigMainAndTheShellShowsItsTitleAndDeactivatesThePage()
        {
            var container = new UnityContainerExtension();
            // Navigation resolves views through ContainerLocator, so it must point at this
            // container before any navigation.
            ContainerLocator.SetContainerExtension(() => container);
            container.RegisterForNavigation<Page>("SystemSetup");
            var events = new EventAggregator();
            var regionManager = new RegionManager();
            regionManager.Regions.Add(new SingleActiveRegion { Name = ConfigRegionNames.ConfigMainRegion });
            var titles = new System.Collections.Generic.List<string>();
            events.GetEvent<NewModuleShownEvent>().Subscribe(titles.Add);
            var shell = new ConfigShellViewModel(events, regionManager);
            var menu = new ConfigMenuViewModel(regionManager);

            shell.IsActive = true;
            menu.NavigateCommandMainRegion.Execute("SystemSetup");
            // A blank target must leave the SystemSetup page as the only active view.
            menu.NavigateCommandMainRegion.Execute(" ");
            // The region is looked up by the literal name, so ConfigMainRegion is expected to
            // equal "ConfigMain".
            var main = regionManager.Regions["ConfigMain"];
            Assert.IsType<Page>(main.ActiveViews.Single());

            shell.IsActive = false;
            Assert.Equal(new[] { "Configuration" }, titles);
            Assert.Empty(main.ActiveViews);
        }
    }
}
