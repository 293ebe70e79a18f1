// Stand-in for Prism.Wpf (Prism), written from this project's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Regions.Behaviors;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism
{
    /// <summary>
    /// Start-up on OnStartup: container (also set as ContainerLocator's), Prism's own types, RegisterTypes,
    /// ConfigureModuleCatalog, ConfigureRegionAdapterMappings, ConfigureDefaultRegionBehaviors, CreateShell,
    /// the region manager set on the shell and its regions made, InitializeShell, modules initialised,
    /// OnInitialized (shows the shell).
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        private IContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Initialize();
            OnInitialized();
        }

        private void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            ContainerLocator.SetContainerExtension(() => _containerExtension);
            var moduleCatalog = new ModuleCatalog();
            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            ConfigureModuleCatalog(moduleCatalog);
            ConfigureRegionAdapterMappings(Container.Resolve<RegionAdapterMappings>());
            ConfigureDefaultRegionBehaviors(Container.Resolve<IRegionBehaviorFactory>());
            var shell = CreateShell();
            if (shell != null)
            {
                MvvmHelpers.AutowireViewModel(shell);
                RegionManager.SetRegionManager(shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell(shell);
            }
            foreach (var moduleType in moduleCatalog.Modules)
            {
                var module = (IModule)Container.Resolve(moduleType);
                module.RegisterTypes(_containerExtension);
                module.OnInitialized(Container);
            }
        }

        protected abstract IContainerExtension CreateContainerExtension();

        private static void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IEventAggregator>(new EventAggregator());
            containerRegistry.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));
            containerRegistry.RegisterSingleton(typeof(RegionAdapterMappings), typeof(RegionAdapterMappings));
            containerRegistry.RegisterSingleton(typeof(IRegionBehaviorFactory), typeof(RegionBehaviorFactory));
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            // Only Selector and ContentControl are mapped here, so an ItemsControl that is not a
            // Selector gets no adapter and making its region fails with KeyNotFoundException.
            // Prism also maps ItemsControl to its ItemsControlRegionAdapter.
            regionAdapterMappings.RegisterMapping(typeof(Selector), Container.Resolve<SelectorRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(ContentControl), Container.Resolve<ContentControlRegionAdapter>());
        }

        /// <summary>IsActive is set before a view with KeepAlive false is removed, and removal destroys it.</summary>
        protected virtual void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
        {
            // Only these three default behaviours are added in this stub. Prism also adds others,
            // such as AutoPopulateRegionBehavior and SyncRegionContextWithHostBehavior.
            regionBehaviors.AddIfMissing(RegionActiveAwareBehavior.BehaviorKey, typeof(RegionActiveAwareBehavior));
            regionBehaviors.AddIfMissing(RegionMemberLifetimeBehavior.BehaviorKey, typeof(RegionMemberLifetimeBehavior));
            regionBehaviors.AddIfMissing(DestructibleRegionBehavior.BehaviorKey, typeof(DestructibleRegionBehavior));
        }

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell) => MainWindow = shell;

        protected virtual void OnInitialized() => MainWindow?.Show();
    }
}
