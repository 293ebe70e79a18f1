/*
 * Backs the diagnostics shell. Activating it announces the diagnostics title through
 * NewModuleShownEvent, and leaving it deactivates the views active in the main diagnostics region.
 * Disposing it disposes the views of that region and their view models.
 */
using System;
using System.Linq;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Localization;
using NLog;
using Prism;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class DiagShellViewModel : BindableBase, IActiveAware, IRegionMemberLifetime, IDisposable
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private bool _isActive;

        public DiagShellViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }

        /// <summary>
        /// False lets the region remove the shell when it is deactivated.
        /// </summary>
        public bool KeepAlive => false;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                // Raised on every set, before the region work below, even when the value is
                // unchanged.
                IsActiveChanged?.Invoke(this, new EventArgs());

                if (_isActive)
                {
                    _eventAggregator.GetEvent<NewModuleShownEvent>().Publish(Messages.TitleDiagnosticsShell);
                }
                else
                {
                    // Every active view in the main diagnostics region is deactivated, so none
                    // stays active once the shell is left; a copy is enumerated, as deactivating
                    // changes the live collection.
                    foreach (var view in _regionManager.Regions[DiagRegionNames.DiagMainRegion].ActiveViews.ToList())
                    {
                        Log.Debug("Deactivate view {}", view);
                        _regionManager.Regions[DiagRegionNames.DiagMainRegion].Deactivate(view);
                    }
                }
            }
        }

        public event EventHandler IsActiveChanged;

        public void Dispose()
        {
            // This walks every view in the region, active or not. ViewAndViewModelAction calls
            // Dispose on the view when it implements IDisposable, and on its DataContext when that
            // does.
            foreach (var view in _regionManager.Regions[DiagRegionNames.DiagMainRegion].Views)
            {
                Log.Debug("Dispose view {}",view);
                Prism.Common.MvvmHelpers.ViewAndViewModelAction<IDisposable>(view,d=>d.Dispose());
            }
        }
    }
}
