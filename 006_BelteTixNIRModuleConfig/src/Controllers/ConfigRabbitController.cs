using System;
using System.Collections.Generic;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Controllers;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism.Events;
using Prism.Ioc;

namespace BelteTix.NIR.ModuleConfig.Controllers
{
    /// <summary>
    /// Handles the configuration pages' calls to the
    /// <see cref="BelteTix.NIR.Controller.INirControllerContext">Controller</see>. One instance is
    /// shared by all pages (ModuleConfigInit registers it as a singleton), so the copies it keeps of
    /// what was last read or written (the ...Orig members) are the ones every page compares its
    /// edits against.
    ///
    /// Exceptions are not handled here: NotSupportedException, ControllerException and
    /// ProviderException are logged and rethrown, any other passes up unlogged.
    /// </summary>
    public class ConfigRabbitController : RabbitControllerBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private INirControllerContext _context;
        private ControllerVersion _controllerVersion;

        public ConfigRabbitController(INirControllerContext context,
            IEventAggregator eventAggregator) : base(eventAggregator)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        #region Properties

        /// <summary>
        /// The version last read; the first access reads it from the controller.
        /// </summary>
        public ControllerVersion Version => _controllerVersion ?? ReadControllerFirmwareVersion();

        /// <summary>
        /// Copies of the products last read or saved, by product index.
        /// </summary>
        public Dictionary<byte, ProductData> ProductDatasOrig { get; } = new Dictionary<byte, ProductData>();

        public SystemVariables SystemVariablesOrig { get; private set; }

        public OptionalLabelSettings LabelSettings1Orig { get; private set; }

        public OptionalLabelSettings LabelSettings2Orig { get; private set; }

        public OptionalLabelSettings LabelSettings3Orig { get; private set; }

        public AutoShiftData AutoShiftDataOrig { get; private set; }

        /// <summary>
        /// Each get reads the settings from the controller, each set writes them.
        /// </summary>
        public OptionalLabelSettings LabelSettings1
        {
            get => Read("'optional labels 1' data", () => _context.OptionalLabel1Settings, copy => LabelSettings1Orig = copy);
            set => Write("'optional labels 1' data", value, v => _context.OptionalLabel1Settings = v, copy => LabelSettings1Orig = copy);
        }

        public OptionalLabelSettings LabelSettings2
        {
            get => Read("'optional labels 2' data", () => _context.OptionalLabel2Settings, copy => LabelSettings2Orig = copy);
            set => Write("'optional labels 2' data", value, v => _context.OptionalLabel2Settings = v, copy => LabelSettings2Orig = copy);
        }

        public OptionalLabelSettings LabelSettings3
        {
            get => Read("'optional labels 3' data", () => _context.OptionalLabel3Settings, copy => LabelSettings3Orig = copy);
            set => Write("'optional labels 3' data", value, v => _context.OptionalLabel3Settings = v, copy => LabelSettings3Orig = copy);
        }

        #endregion

        #region Controller Methods

        [Obsolete("Use ReadSpcDataActual")]
        public SpcData ReadSpcData() => Call("reading 'spc' data", () => _context.GetSpcData());

        public SpcDataActual ReadSpcDataActual() => Call("reading 'actual spc' data", _context.GetSpcActualData);

        public TallyData ReadSampleTally() => Call("reading 'sample tally' data", _context.GetSampleTally);

        public void ClearSampleTally() => Call("clearing 'sample tally' data", _context.ClearSampleTally);

        /// <summary>
        /// Reads the active product's index, then the product at that index.
        /// </summary>
        public ProductData ReadCurrentProduct() => Read("'current product' data",
            () => _context.ReadProductAt(_context.GetActiveProduct().ProductIndex), copy => ProductDatasOrig[copy.Index] = copy);

        public ProductData ReadProductAt(byte index) => Read("'product' data", () => _context.ReadProductAt(index), copy => ProductDatasOrig[copy.Index] = copy);

        public void SaveProduct(ProductData product) => Write("'product' data", product, p => _context.UpdateProductAt(p.Index, p), copy => ProductDatasOrig[copy.Index] = copy);

        public SystemVariables ReadControllerSysVar() => Read("'System Variables' data", _context.ReadSystemVariables, copy => SystemVariablesOrig = copy);

        public void WriteControllerSysVar(SystemVariables systemVariables) => Write("'System Variables' data", systemVariables, _context.WriteSystemVariables, copy => SystemVariablesOrig = copy);

        public DateTime ReadControllerClock() => Call("reading 'controller clock' data", () => _context.ControllerClock);

        public void WriteControllerClock(DateTime clock) => Call("writing 'controller clock' data", () => _context.ControllerClock = clock);

        public AutoShiftData ReadShiftData() => Read("'auto shift' data", _context.ReadAutoShiftData, copy => AutoShiftDataOrig = copy);

        public void WriteShiftData(AutoShiftData autoShiftData) => Write("'auto shift' data", autoShiftData, _context.WriteAutoShiftData, copy => AutoShiftDataOrig = copy);

        public IpAddressInfo ReadControllerEthernetSettings() => Call("reading 'ethernet settings' data", () => _context.IpAddressInfo);

        public void WriteControllerEthernetSettings(IpAddressInfo ipAddressInfo) => Call("writing 'ethernet settings' data", () => _context.IpAddressInfo = ipAddressInfo);

        /// <summary>
        /// Reads the version from the controller and keeps it for <see cref="Version"/>.
        /// </summary>
        public ControllerVersion ReadControllerFirmwareVersion() => _controllerVersion = Call("reading 'controller version' data", () => _context.Version);

        public void WriteFirmwareToController(UpdateFirmwareArgs args) => Call("writing 'firmware' data", () => _context.UpdateFirmware(args));

        public bool TestConnection() => _context.TestConnection();

        #endregion

        /// <summary>
        /// Reads through the context and keeps a copy of what was read, so later edits of the
        /// returned object can be told from the controller's values.
        /// </summary>
        private T Read<T>(string what, Func<T> read, Action<T> keepCopy)
        {
            var value = Call("reading " + what, read);
            keepCopy(value.DeepClone());
            return value;
        }

        /// <summary>
        /// Writes through the context; once written, a copy of the value becomes the original.
        /// </summary>
        private void Write<T>(string what, T value, Action<T> write, Action<T> keepCopy)
        {
            Call("writing " + what, () => write(value));
            keepCopy(value.DeepClone());
        }

        private static T Call<T>(string what, Func<T> call)
        {
            try
            {
                Log.Debug($"Controller call: {what}");
                return call();
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is ControllerException || ex is ProviderException)
            {
                Log.Error(ex, $"Exception occurred {what}.");
                throw;
            }
        }

        private static void Call(string what, Action call) => Call(what, () =>
        {
            call();
            return true;
        });

        /// <summary>
        /// Takes the context the container resolves now, which follows the saved host name, TCP/IP
        /// timeout and demo mode, and forgets the version read from the previous one.
        /// </summary>
        protected override void UpdateConnectionSettings(ControllerConnectionChangedEvent.ConnectionSettings connection)
        {
            _context = ContainerLocator.Container.Resolve<INirControllerContext>();
            _controllerVersion = null;
        }
    }
}
