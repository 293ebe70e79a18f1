// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach() => OnAttach();

        protected abstract void OnAttach();
    }

    public interface IRegionBehaviorCollection
    {
        void Add(string key, IRegionBehavior regionBehavior);
    }

    /// <summary>A behaviour added here is given the region and attached at once; it lives on through the region's events.</summary>
    internal sealed class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion _region;

        public RegionBehaviorCollection(IRegion region)
        {
            _region = region;
        }

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            regionBehavior.Region = _region;
            regionBehavior.Attach();
        }
    }

    /// <summary>The default behaviours by key, in the order added; each region gets new instances from the container.</summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IContainerProvider _container;
        private readonly List<KeyValuePair<string, Type>> _types = new List<KeyValuePair<string, Type>>();

        public RegionBehaviorFactory(IContainerProvider container)
        {
            _container = container;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!_types.Any(t => t.Key == behaviorKey))
                _types.Add(new KeyValuePair<string, Type>(behaviorKey, behaviorType));
        }

        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)_container.Resolve(_types.First(t => t.Key == key).Value);

        public IEnumerator<string> GetEnumerator() => _types.Select(t => t.Key).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
