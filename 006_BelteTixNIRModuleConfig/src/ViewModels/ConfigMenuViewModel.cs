/*
 * Menu for the configuration area: the command's string parameter is used as the path to navigate
 * the main configuration region. A blank path is ignored. If navigation throws, the error is
 * logged together with the path and then thrown again.
 */
using NLog;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ConfigMenuViewModel : BindableBase, IRegionMemberLifetime
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IRegionManager _regionManager;

        public ConfigMenuViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            NavigateCommandMainRegion = new DelegateCommand<string>(NavigateToMain);
        }

        /// <summary>
        /// False, so Prism removes this view from its region when it is deactivated instead of
        /// keeping it cached.
        /// </summary>
        public bool KeepAlive => false;

        public DelegateCommand<string> NavigateCommandMainRegion { get; private set; }

        private void NavigateToMain(string navigatePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(navigatePath))
                {
                    return;
                }
                _regionManager.RequestNavigate(ConfigRegionNames.ConfigMainRegion, navigatePath);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Cannot navigate to the path {0}", navigatePath);
                throw;
            }
        }
    }
}
