/*
 * Exercises the sensor screen's health panel and information flyout by publishing the controller's
 * reads the way the screen does, against a Device started in the constructor. Readings travel from
 * ReadSensorReadings through NewSensorReadingsEvent into StaticHealthViewModel. A gain typed into
 * the panel comes back through ChangeSensorGainEvent to WriteSensorConfiguration. Sensor
 * configuration reaches the flyout as navigation parameters.
 */
using System;
using System.Linq;
using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Controller;
using BelteTix.NIR.ModuleDiagnostics.Controllers;
using BelteTix.NIR.ModuleDiagnostics.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.ViewModels;
using NirDevice;
using Xunit;

namespace BelteTix.NIR.Tests.Diagnostics
{
    /// <summary>
    /// The sensor screen's health panel and flyout, fed as StaticSummaryViewModel feeds them: that
    /// view model holds WPF Visibility fields, which Mono cannot load, so these tests do its part.
    /// (The signals panel calls Dispatcher.Invoke(Action), which Mono's WindowsBase lacks.)
    /// </summary>
    [Collection("NirDevice")]
    public class SensorTests : IDisposable
    {
        private readonly Device _device = new Device();
        private readonly DiagnosticsUi _ui = new DiagnosticsUi();
        private readonly DiagnosticRabbitController _controller;

        public SensorTests()
        {
            _controller = new DiagnosticRabbitController(new NirControllerContext(new Connection("127.0.0.1", 2000)), _ui.Events);
            _device.Start();
        }

        public void Dispose() => _device.Dispose();

        [Fact]
        public void ReadingsReachTheHealthPanelAndAGainChangeReachesTheSensor()
        {
            // Gain 64 (50 %), motor 1500 rpm, 24.0 V.
            _device.Preset("4A 22=40 30=DC 05 68=F0 00");
            // The preset bytes trace to those values: 0x40 = 64; DC 05 read little-endian is
            // 0x05DC = 1500; and F0 00 is 240, shown as 24.0.
            var health = new StaticHealthViewModel(_ui.Events);
            // The test wires the gain event to the controller itself, as the screen would.
            _ui.Events.GetEvent<ChangeSensorGainEvent>().Subscribe(args => _controller.WriteSensorConfiguration(args.Rs485Address, args.Gain));

            Assert.Equal(1.49, _controller.Version.Version);
            _ui.Events.GetEvent<NewSensorReadingsEvent>().Publish(_controller.ReadSensorReadings(5));

            Assert.Equal(((object)24.0, (object)(ushort)1500, (object)50.0), (health.Vdc24Status.CurrentValue, health.MotorStatus.CurrentValue, health.SignalGainStatus.CurrentValue));

            // The user types a new gain in percent.
            health.SignalGainStatus.CurrentValue = "25";
            // Entering 25 publishes a gain change that reaches the Device as a 0x59 request whose
            // first data byte is the RS-485 address 5.
            Assert.Equal(new byte[] { 5, 96 }, _device.LastRequest(0x59).Skip(1).Take(2));
        }

        [Fact]
        public void SensorInformationShowsTheConfigurationReadFromTheSensor()
        {
            // Fills the 0x4B reply that ReadSensorConfig parses into the version, calibration
            // date, serial number and model number asserted below.
            _device.Preset("4B 1=01 0D 3=18 03 0F 22=53 4E 31 32 38=4D 31");
            _ui.RegisterForNavigation<StaticStatusViewModel>("StaticStatus");
            var parameters = new FlyoutParameters();
            // SupportsExtendedData set to true makes IsExtendedDataAvailable true in the flyout,
            // and the config read from the sensor goes in under SensorConfig.
            parameters.AddParameter(StaticStatusViewModel.SupportsExtendedData, true);
            parameters.AddParameter(StaticStatusViewModel.SensorConfig, _controller.ReadSensorConfig(5));

            _ui.Flyouts.OpenFlyoutViaNavService(FlyoutRegionNames.FlyoutRegion, "StaticStatus", parameters);

            var status = _ui.OpenFlyout<StaticStatusViewModel>();
            Assert.Equal(("Sensor Information", true, "v1.13", new DateTime(2024, 3, 15), "SN12", "M1"),
                (status.Header, status.IsExtendedDataAvailable, status.Version, status.CalibrationDate, status.SerialNo, status.ModelNo));
        }
    }
}
