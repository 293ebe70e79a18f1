/*
 * Prism module setup for the diagnostics screens. It registers nine views for region navigation
 * and attaches three views to the static summary regions, so they appear when those regions are
 * created. The region manager comes in through the constructor and is used during RegisterTypes.
 * OnInitialized does nothing.
 */
using BelteTix.NIR.ModuleDiagnostics.Views;
using BelteTix.WpfUserControls.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System;

namespace BelteTix.NIR.ModuleDiagnostics
{
    public class ModuleDiagInit : IModule
    {
        private readonly IRegionManager _regionManager;
        public ModuleDiagInit(IRegionManager regionManager)
        {
            // Failing here keeps a null from surfacing later, inside RegisterTypes.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registering by type lets other code navigate to each view by its type name.
            containerRegistry.RegisterForNavigation<DiagShell>();
            containerRegistry.RegisterForNavigation<IOtest>();
            containerRegistry.RegisterForNavigation<StaticSummary>();
            containerRegistry.RegisterForNavigation<AppLogs>();
            containerRegistry.RegisterForNavigation<AlarmSummary>();
            containerRegistry.RegisterForNavigation<AlarmFilter>();
            containerRegistry.RegisterForNavigation<AppLogsFilter>();
            containerRegistry.RegisterForNavigation<CalibrateAoChannel>();
            containerRegistry.RegisterForNavigation<StaticStatus>();
            // The lambda defers the work. The view is resolved from the global container only when
            // the region is built, not at registration time.
            _regionManager.RegisterViewWithRegion(DiagRegionNames.StaticHealthRegion, () => Prism.Ioc.ContainerLocator.Container.Resolve<StaticHealth>());
            _regionManager.RegisterViewWithRegion(DiagRegionNames.StaticSignalsRegion, () => Prism.Ioc.ContainerLocator.Container.Resolve<StaticSignals>());
            _regionManager.RegisterViewWithRegion(DiagRegionNames.StaticCommsRegion, () => Prism.Ioc.ContainerLocator.Container.Resolve<CommStatisticsHorz>());
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
