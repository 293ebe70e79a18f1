// Stand-in for Prism.Core (Prism.Modularity), written from this project's callers.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleInfo
    {
        string ModuleName { get; }

        string ModuleType { get; }
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo(string moduleName, string moduleType)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
        }

        public string ModuleName { get; }

        public string ModuleType { get; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        IModuleCatalog AddModule(IModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new List<IModuleInfo>();

        public IEnumerable<IModuleInfo> Modules => _modules;

        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            _modules.Add(moduleInfo);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule(this IModuleCatalog catalog, Type moduleType)
            => catalog.AddModule(new ModuleInfo(moduleType.Name, moduleType.AssemblyQualifiedName));
    }

    public interface IModuleManager
    {
        void Run();
    }

    /// <summary>Creates each module through the container, in catalog order, and initialises it.</summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _moduleCatalog;
        private readonly IContainerExtension _container;

        public ModuleManager(IModuleCatalog moduleCatalog, IContainerExtension container)
        {
            _moduleCatalog = moduleCatalog;
            _container = container;
        }

        public void Run()
        {
            foreach (var moduleInfo in _moduleCatalog.Modules)
            {
                var module = (IModule)_container.Resolve(Type.GetType(moduleInfo.ModuleType, true));
                module.RegisterTypes(_container);
                module.OnInitialized(_container);
            }
        }
    }
}
