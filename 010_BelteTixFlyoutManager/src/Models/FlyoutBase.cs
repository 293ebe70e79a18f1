using System;
using Prism.Mvvm;
using Prism.Regions;

namespace BelteTix.FlyoutManager.Models
{
    /// <summary>
    /// Base of a flyout's view model. The flyouts host binds each flyout's IsOpen (two-way),
    /// Position, IsModal, IsPinned and Header to these properties. Navigating the flyout region to
    /// the view opens it through OnOpening; closing it, by Close or by the host setting IsOpen
    /// false, takes the view out of the region's active views.
    /// </summary>
    public abstract class FlyoutBase : BindableBase, INavigationAware
    {
        private FlyoutPosition _position;
        private bool _isModal;
        private bool _isPinned;
        private string _header;
        private bool _isOpen;

        public FlyoutPosition Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public bool IsModal
        {
            get => _isModal;
            set => SetProperty(ref _isModal, value);
        }

        public bool IsPinned
        {
            get => _isPinned;
            set => SetProperty(ref _isPinned, value);
        }

        public string Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value, () => { if (!value) Closed?.Invoke(); });
        }

        /// <summary>
        /// Set by the flyout manager that opened the flyout: deactivates its view in the region.
        /// </summary>
        internal Action Closed { get; set; }

        public void Close() => IsOpen = false;

        /// <summary>
        /// Overrides set the flyout up from the parameters, then call this to open it.
        /// </summary>
        protected virtual void OnOpening(FlyoutParameters flyoutParameters) => IsOpen = true;

        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
            => OnOpening(navigationContext.Parameters[FlyoutManager.ParametersKey] as FlyoutParameters ?? new FlyoutParameters());

        /// <summary>
        /// A flyout still held by the region is opened again rather than made anew.
        /// </summary>
        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext) => true;

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
