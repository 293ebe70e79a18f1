using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Controllers;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.Controllers
{
    /// <summary>
    /// Responsible for handling all direct functions to the 
    /// <see cref="BelteTix.NIR.Controller.INirControllerContext">Controller</see>. 
    /// The rabbit controller should be injected with the context that is required to 
    /// perform action(s) on the controller.
    ///      
    /// All methods should return either the data they are attempting to read, or true/false 
    /// if they are trying to write data.
    /// 
    /// Steps in creating a new method:
    /// - Ask would a process need to be added to <see cref="INirControllerContext"/> to perform the required action?
    ///     - If yes, add the process to <see cref="INirControllerContext"/>
    /// - Add method in rabbit that performs the required action
    /// - Point xml within configs folder to "run" the method that was created upon a register action
    /// 
    /// Exceptions:
    /// - Exceptions should NOT be handled by the rabbit controller. 
    /// 
    /// </summary>
    public class HomeRabbitController : RabbitControllerBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly INirControllerContext _context;
        /// <summary>
        /// Cache behind Version. Only ReadRabbitVersion sets it, and a null result leaves it empty,
        /// so the next access reads from the controller again. A connection change empties it.
        /// </summary>
        private ControllerVersion _controllerVersion;

        public HomeRabbitController(INirControllerContext context, 
            IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // A missing context fails here at construction rather than on the first read or write.
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        #region Properties

        /// <summary>
        /// The first access reads the version from the controller, and later accesses return the
        /// cached value without a round trip. A failed read throws through this property and leaves
        /// the cache empty.
        /// </summary>
        public ControllerVersion Version => _controllerVersion ?? ReadRabbitVersion();

        #endregion

        #region Controller Methods

        /// <summary>
        /// Reads the complete set of spc values for the currently selected inspection type/product.
        /// </summary>
        /// <returns>Spc values for the current controller state.</returns>
        [Obsolete("Use ReadSpcDataActual")]
        public SpcData ReadSpcData()
        {
            // Every controller method here follows the same pattern. Only NotSupportedException,
            // ControllerException and ProviderException are logged, then rethrown with "throw;" so
            // the original stack trace is kept. Any other exception type passes up without being
            // logged here.
            try
            {
                // Logged before the call, so the entry appears even when the read fails.
                Log.Debug($"Read SPC Data");
                return _context.GetSpcData();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'spc' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'spc' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'spc' data.");
                throw;
            }
        }

        public SpcDataActual ReadSpcDataActual()
        {
            try
            {
                Log.Debug($"Read Actual SPC Data");
                return _context.GetSpcActualData();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'actual spc' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'actual spc' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'actual spc' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads info about the current inspection
        /// </summary>
        /// <returns>Data values for current run</returns>
        public CurrentRunInfo ReadCurrentRunInfoData()
        {
            try
            {
                Log.Debug($"Read Current Run Data");
                return _context.GetCurrentRunInfo();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current run info' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current run info' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current run info' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the sample info for the controller
        /// </summary>
        /// <returns>Data values for the controller sample</returns>
        public CurrentRunInfo ReadSampleRunInfoData()
        {
            try
            {
                Log.Debug($"Read Sample Run Data");
                return _context.GetSampleRunInfo();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'sample run info' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'sample run info' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'sample run info' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the tally statistics for the current run
        /// </summary>
        /// <returns>Tally data</returns>
        public TallyData ReadCurrentTally()
        {
            try
            {
                Log.Debug($"Read Current Tally");
                return _context.GetCurrentTally();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current tally' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current tally' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current tally' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the tally info for the current sample
        /// </summary>
        /// <returns>Tally data</returns>
        public TallyData ReadSampleTally()
        {
            try
            {
                Log.Debug($"Read Sample Tally");
                return _context.GetSampleTally();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'sample tally' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'sample tally' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'sample tally' data.");
                throw;
            }
        }

        /// <summary>
        /// Clears the tally for the current controller sample
        /// </summary>
        public void ClearSampleTally()
        {
            try
            {
                Log.Debug($"Clear Sample Tally");
                _context.ClearSampleTally();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred clearing 'sample tally' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred clearing 'sample tally' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred clearing 'sample tally' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the current product information
        /// </summary>
        /// <returns>Product data for the active product</returns>
        public ProductData ReadCurrentProduct()
        {
            try
            {
                // The product is read in two controller calls: the active index first, then the
                // product at that index. A failure in either call is logged with the same message.
                var active = _context.GetActiveProduct();
                return _context.ReadProductAt(active.ProductIndex);
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current product' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current product' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'current product' data.");
                throw;
            }
        }

        /// <summary>
        /// Writes the active product to the controller.
        /// </summary>
        /// <param name="args">Active product settings</param>
        public void WriteControllerActiveProductSettings(ActiveProductArgs args)
        {
            try
            {
                _context.SetActiveProduct(args);
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred writing 'active product' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred writing 'active product' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred writing 'active product' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the complith set of product information at the specified product count
        /// </summary>
        /// <param name="count">Product count to be read</param>
        /// <returns>A list of product data of length = count</returns>
        public List<ProductData> ReadControllerProducts(byte count)
        {
            try
            {
                var products = new List<ProductData>();
                // The byte counter is bounded by a byte count, so the loop always ends. Count 0
                // returns an empty list, count 3 reads indexes 0, 1 and 2, and at most 255 indexes
                // (0 to 254) are read.
                for (byte i = 0; i < count; i++)
                {
                    // If any read throws, the products already read are dropped and no list is
                    // returned.
                    var currentProduct = _context.ReadProductAt(i);
                    products.Add(currentProduct);
                }

                return products;
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'product' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'product' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'product' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the controller system variables.
        /// </summary>
        /// <returns>System Variable data</returns>
        public SystemVariables ReadControllerSysVar()
        {
            try
            {
                return _context.ReadSystemVariables();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'System Variables' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'System Variables' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'System Variables' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the controller optional labeles settings #1
        /// </summary>
        /// <returns>OptionalLabelSettings</returns>
        public OptionalLabelSettings ReadControllerOptLbl1Settings()
        {
            try
            {
                // The settings come from a property of the context, so the catch blocks cover
                // whatever its getter throws.
                return _context.OptionalLabel1Settings;
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 1' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 1' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 1' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the controller optional labeles settings #2
        /// </summary>
        /// <returns>OptionalLabelSettings</returns>
        public OptionalLabelSettings ReadControllerOptLbl2Settings()
        {
            try
            {
                return _context.OptionalLabel2Settings;
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 2' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 2' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 2' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the controller optional labeles settings #3
        /// </summary>
        /// <returns>OptionalLabelSettings</returns>
        public OptionalLabelSettings ReadControllerOptLbl3Settings()
        {
            try
            {
                return _context.OptionalLabel3Settings;
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 3' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 3' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'optional labels 3' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the active product currently set in the controller
        /// </summary>
        /// <returns>Active Product settings</returns>
        public ActiveProductArgs ReadControllerActiveProductSettings()
        {
            try
            {
                return _context.GetActiveProduct();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'active product' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'active product' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'active product' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the next run from the controller with all relevant data (Run, Spc, Infeed, etc...)
        /// </summary>
        /// <returns>Controller run data</returns>
        public ControllerRun GetNextRun()
        {
            try
            {
                Log.Debug($"Read controller run.");
                return _context.GetNextPrimaryRun();
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'controller run' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'controller run' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'controller run' data.");
                throw;
            }
        }

        /// <summary>
        /// Reads the count of controller runs available
        /// </summary>
        /// <returns>Run count</returns>
        public Task<int> GetRunCount()
        {
            // The count is read synchronously and wrapped in a completed task. An exception is
            // thrown from the call itself, before the caller can await, rather than being stored
            // in the returned task.
            try
            {
                return Task.FromResult(_context.RunIndexes.RunPrimaryCount);
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'run count' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'run count' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'run count' data.");
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Reads the version from the controller, stores it in the cache and returns it. It is only
        /// reached through Version when the cache is empty.
        /// </summary>
        private ControllerVersion ReadRabbitVersion()
        {
            try
            {
                Log.Debug($"Read controller version");
                // Stored before returning so later Version accesses skip the controller.
                _controllerVersion = _context.Version;
                return _controllerVersion;
            }
            catch (NotSupportedException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'controller version' data.");
                throw;
            }
            catch (ControllerException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'controller version' data.");
                throw;
            }
            catch (ProviderException ex)
            {
                Log.Error(ex, $"Exception occurred reading 'controller version' data.");
                throw;
            }
        }

        /// <summary>
        /// Override of the base class hook for connection changes. It passes the new host name and
        /// TCP/IP timeout to the context and forgets the version read from the previous controller.
        /// </summary>
        protected override void UpdateConnectionSettings(ControllerConnectionChangedEvent.ConnectionSettings connection)
        {
            _context.UpdateConnection(connection.HostName, connection.TcpipTimeout);
            _controllerVersion = null;
        }
    }
}
