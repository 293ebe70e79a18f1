/*
 * Registers nine view types with Prism's container so navigation can create each one by name once
 * this module is loaded. Any work after initialization is left empty.
 */
using BelteTix.NIR.ModuleHome.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace BelteTix.NIR.ModuleHome
{
    public class ModuleHomeInit : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            
            // With no name argument, each view is keyed by its class name, so a navigation request
            // must use that exact name, for example "HomeShell".
            containerRegistry.RegisterForNavigation<HomeShell>();
            containerRegistry.RegisterForNavigation<LiveHistogram>();
            containerRegistry.RegisterForNavigation<LiveSpc>();
            containerRegistry.RegisterForNavigation<LiveSummary>();
            containerRegistry.RegisterForNavigation<ReportSummary>();
            containerRegistry.RegisterForNavigation<ScanFrameSpcChart>();
            containerRegistry.RegisterForNavigation<HomeProductSpcChart>();
            containerRegistry.RegisterForNavigation<HomeProductHistogram>();
            containerRegistry.RegisterForNavigation<ScanFrameHistChart>();
        }

        /// <summary>
        /// Prism calls this after RegisterTypes; it does nothing here.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
           
        }
    }
}
