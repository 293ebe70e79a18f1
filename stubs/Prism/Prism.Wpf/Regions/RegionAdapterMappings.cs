// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>Makes the region, lets the subclass bind it to the host, then attaches the default behaviours.</summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        private readonly IRegionBehaviorFactory _regionBehaviorFactory;

        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            _regionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            foreach (var key in _regionBehaviorFactory)
                region.Behaviors.Add(key, _regionBehaviorFactory.CreateFromKey(key));
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>Adapters by control type; a type without its own mapping uses its nearest base type's.</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter) => _mappings[controlType] = adapter;

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
                if (_mappings.TryGetValue(type, out var adapter))
                    return adapter;
            throw new KeyNotFoundException($"Neither '{controlType}' nor a base type of it has a region adapter mapped.");
        }
    }
}
