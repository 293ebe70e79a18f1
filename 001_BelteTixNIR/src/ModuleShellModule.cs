using System;
using System.Windows.Threading;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BelteTix.NIR
{
    /// <summary>
    /// The shell's own module: it opens the home page in the shell's main region.
    /// </summary>
    public class ModuleShellModule : IModule
    {
        public const string MainRegion = "MainRegion";

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<IRegionManager>();
            // The home module registers its pages after this one, so the navigation waits until
            // start-up is done.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => regionManager.RequestNavigate(MainRegion, "HomeShell")));
        }
    }
}
