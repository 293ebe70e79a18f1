/*
 * Prism module that registers the configuration views when it is loaded. It registers the
 * controller type as a singleton, places four product pages in the product tab region, and makes
 * further pages reachable by navigation. The region manager comes from the global container
 * locator, not from the registry passed in, so it must already be resolvable when RegisterTypes
 * runs. ProgressState holds an item together with a count and a maximum.
 */
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.Views;
using MahApps.Metro.Controls;
using MvvmValidation;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BelteTix.NIR.ModuleConfig
{
	public class ModuleConfigInit : IModule
	{
		/// <summary>
		/// Register views in UI regions
		/// </summary>
		public void RegisterTypes(IContainerRegistry containerRegistry)
		{
			var regionManager = ContainerLocator.Container.Resolve<IRegionManager>();

			// One controller for all pages, so each page compares its edits with the copies of
			// what the others read and wrote.
			containerRegistry.RegisterSingleton(typeof(ConfigRabbitController), typeof(ConfigRabbitController));

			// The four pages share one tab region, and each factory resolves its page from the
			// container when the region asks for it.
			regionManager.RegisterViewWithRegion(ConfigRegionNames.ConfigProductTabRegion, () => ContainerLocator.Container.Resolve<ProductGeneral>());
			regionManager.RegisterViewWithRegion(ConfigRegionNames.ConfigProductTabRegion, () => ContainerLocator.Container.Resolve<ProductCalibration>());
			regionManager.RegisterViewWithRegion(ConfigRegionNames.ConfigProductTabRegion, () => ContainerLocator.Container.Resolve<ProductAlarms>());
			regionManager.RegisterViewWithRegion(ConfigRegionNames.ConfigProductTabRegion, () => ContainerLocator.Container.Resolve<ProductOptoPort>());

			// Pages registered for navigation are created only when something navigates to them by
			// their type name.
			containerRegistry.RegisterForNavigation<OptimizeProductHistogram>();
			containerRegistry.RegisterForNavigation<OptimizeProductScanFrameHistogram>();

			containerRegistry.RegisterForNavigation<ConfigShell>();
			containerRegistry.RegisterForNavigation<ProductShell>();
			containerRegistry.RegisterForNavigation<SystemSetup>();
			containerRegistry.RegisterForNavigation<ChangeControllerIp>();
			containerRegistry.RegisterForNavigation<UpdateControllerFirmware>();
			containerRegistry.RegisterForNavigation<ControllerBackup>();
			containerRegistry.RegisterForNavigation<OptimizeProduct>();
			containerRegistry.RegisterForNavigation<SetupAutoShifts>();
		}

		/// <summary>
		/// Nothing is left to do here, because all setup happens in RegisterTypes.
		/// </summary>
		public void OnInitialized(IContainerProvider containerProvider)
		{
		}
	}

	public class ProgressState
	{
		public object Item { get; set; }
		public int    MaxItems { get; set; }
		public int    Count { get; set; }
	}
}
