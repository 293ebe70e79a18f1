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
        private IRegion _region;

        public IRegion Region
        {
            get => _region;
            set
            {
                if (IsAttached)
                    throw new InvalidOperationException("The region of a behavior cannot be changed once it is attached.");
                _region = value;
            }
        }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (_region == null)
                throw new InvalidOperationException("The behavior needs a region before it is attached.");
            IsAttached = true;
            OnAttach();
        }

        protected abstract void OnAttach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);

        IRegionBehavior this[string key] { get; }
    }

    /// <summary>A behaviour added here is given the region and attached at once.</summary>
    internal sealed class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion _region;
        private readonly List<KeyValuePair<string, IRegionBehavior>> _behaviors = new List<KeyValuePair<string, IRegionBehavior>>();

        public RegionBehaviorCollection(IRegion region)
        {
            _region = region;
        }

        public IRegionBehavior this[string key] => _behaviors.First(b => b.Key == key).Value;

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (ContainsKey(key))
                throw new ArgumentException($"A behavior with key '{key}' is already attached to the region.", nameof(key));
            _behaviors.Add(new KeyValuePair<string, IRegionBehavior>(key, regionBehavior));
            regionBehavior.Region = _region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key) => _behaviors.Any(b => b.Key == key);

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => _behaviors.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The default behaviours by key, in the order added; each region gets new instances from the container.</summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        bool ContainsKey(string behaviorKey);

        IRegionBehavior CreateFromKey(string key);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IContainerProvider _container;
        private readonly List<KeyValuePair<string, Type>> _types = new List<KeyValuePair<string, Type>>();

        public RegionBehaviorFactory(IContainerExtension container)
        {
            _container = container;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!ContainsKey(behaviorKey))
                _types.Add(new KeyValuePair<string, Type>(behaviorKey, behaviorType));
        }

        public bool ContainsKey(string behaviorKey) => _types.Any(t => t.Key == behaviorKey);

        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)_container.Resolve(_types.First(t => t.Key == key).Value);

        public IEnumerator<string> GetEnumerator() => _types.Select(t => t.Key).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
