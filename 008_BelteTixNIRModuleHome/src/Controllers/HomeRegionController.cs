using System;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Core.Controllers;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism.Events;
using Prism.Regions;

namespace BelteTix.NIR.ModuleHome.Controllers
{
    /// <summary>
    /// Responsible for handling all region management on the application level.
    /// This controller should be the only controller responsible for navigating between regions.
    /// If you would like to navigate, create a UI event (not a controller event) and publish it
    /// to the messageBus. This controller will subscribe to the event and perform any logic
    /// necessary before navigating.
    /// 
    /// </summary>
    public class HomeRegionController : RabbitControllerBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IRegionManager _regionManager;
        private readonly INirControllerContext _context;

        public HomeRegionController(IRegionManager regionManager, 
            IEventAggregator eventAggregator, 
            INirControllerContext context) 
            : base(eventAggregator)
        {
            // Both dependencies are required, and a null one fails at construction.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public void NavigateToMain(string navigatePath)
        {
            try
            {
                // A null, empty or whitespace-only path is ignored without navigating or
                // publishing anything.
                if (string.IsNullOrWhiteSpace(navigatePath))
                    return;

                // Navigation always targets the home main region, and the path selects the view.
                _regionManager.RequestNavigate(HomeRegionNames.HomeMainRegion, navigatePath);
            }
            catch (Exception e)
            {
                // Any exception is published as an event instead of rethrown, so the caller of
                // NavigateToMain never sees it.
                EventAggregator.GetEvent<ExceptionRaisedEvent>()
                    .Publish(new ExceptionRaisedEventArgs(e, null));
            }
        }

        protected override void UpdateConnectionSettings(ControllerConnectionChangedEvent.ConnectionSettings connection)
        {
            // Passes the new host name and TCP/IP timeout to the context.
            _context.UpdateConnection(connection.HostName, connection.TcpipTimeout);
        }
    }
}
