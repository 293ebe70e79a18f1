/*
 * Registers the AppSettings view for navigation under its type name, so navigation requests for
 * "AppSettings" resolve to it; start-up adds nothing more.
 */
using BelteTix.NIR.ModuleAppSettings.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace BelteTix.NIR.ModuleAppSettings
{
    public class ModuleAppSettingsInit : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<AppSettings>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
