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

    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }

        void AddModule(Type moduleType);
    }

    /// <summary>The module types, in the order added.</summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IEnumerable<Type> Modules => _modules;

        public void AddModule(Type moduleType) => _modules.Add(moduleType);
    }
}
