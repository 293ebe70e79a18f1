// Stand-in for Prism.Wpf (Prism.Regions), written from this project's callers.
using System;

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
}
