/*
 * Gives the live menu a navigation command whose string parameter is handed unchanged to
 * HomeRegionController.NavigateToMain.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using BelteTix.NIR.ModuleHome.Controllers;

namespace BelteTix.NIR.ModuleHome.ViewModels
{
    public class LiveMenuViewModel : BindableBase
    {

        private readonly HomeRegionController _homeRegionController;

        public LiveMenuViewModel(HomeRegionController homeRegionController)
        {
            _homeRegionController = homeRegionController ?? throw new ArgumentNullException(nameof(homeRegionController));
            NavigateCommandMainRegion = new DelegateCommand<string>(NavigateToMain);


        }

        /// <summary>
        /// The parameter is the navigation target, and it is not checked before being passed on.
        /// </summary>
        public DelegateCommand<string> NavigateCommandMainRegion { get; }

        private void NavigateToMain(string navigatePath)
        {
            _homeRegionController.NavigateToMain(navigatePath);

        }

    }
}
