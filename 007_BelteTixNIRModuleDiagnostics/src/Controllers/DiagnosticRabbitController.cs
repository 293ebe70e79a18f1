using System;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Controllers;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism.Events;

namespace BelteTix.NIR.ModuleDiagnostics.Controllers
{
    /// <summary>
    /// Performs the diagnostics screens' functions on the
    /// <see cref="BelteTix.NIR.Controller.INirControllerContext">Controller</see>. Each method
    /// returns the data it reads or does its write; exceptions are logged and passed on, not handled.
    /// </summary>
    public class DiagnosticRabbitController : RabbitControllerBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly INirControllerContext _context;
        /// <summary>
        /// Cache behind Version; a failed read or a connection change leaves it empty, so the next
        /// access reads again.
        /// </summary>
        private ControllerVersion _controllerVersion;

        public DiagnosticRabbitController(INirControllerContext context,
            IEventAggregator eventAggregator) : base(eventAggregator)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Read from the controller on first access, then from the cache.
        /// </summary>
        public ControllerVersion Version => _controllerVersion ?? (_controllerVersion = Run("controller version", () => _context.Version));

        public void StartOnlineMeasurements() => Run("start online measurement", _context.StartOnlineMeasurement);

        public void StopOnlineMeasurements() => Run("stop online measurement", _context.StopOnlineMeasurement);

        public Opto22States ReadDio() => Run("DIO states", () => _context.DioStatus);

        public void WriteDio(Opto22States state) => Run("write DIO states", () => _context.DioStatus = state);

        public void WriteAo(byte channelNo, double value, bool calChannel) => Run("analog output", () => _context.SetAnalogOutput(channelNo, value, calChannel));

        public void WriteAoCalSettings(AoCalibrationSettings settings) => Run("analog output calibration", () => _context.UpdateAoCalSettings(settings));

        public SensorReading ReadSensorReadings(byte address) => Run("sensor readings", () => _context.ReadSensorAt(address));

        public SensorConfiguration ReadSensorConfig(byte address) => Run("sensor configuration", () => _context.ReadSensorConfigAt(address));

        public void WriteSensorConfiguration(byte address, byte gain)
            => Run("sensor gain", () => _context.WriteSensorGainConfig(address, new SensorGainConfig { SensorGainRaw = gain }));

        /// <summary>
        /// Logs the call, then logs and rethrows the controller's own exception types, keeping
        /// their stack trace; other exceptions pass up unlogged.
        /// </summary>
        private static void Run(string what, Action call) => Run(what, () => { call(); return true; });

        private static T Run<T>(string what, Func<T> call)
        {
            try
            {
                Log.Debug($"Controller: {what}");
                return call();
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is ControllerException || ex is ProviderException)
            {
                Log.Error(ex, $"Exception occurred on '{what}'.");
                throw;
            }
        }

        protected override void UpdateConnectionSettings(ControllerConnectionChangedEvent.ConnectionSettings connection)
        {
            _context.UpdateConnection(connection.HostName, connection.TcpipTimeout);
            _controllerVersion = null;
        }
    }
}
