/*
 * Drives the I/O test view model through a DiagnosticRabbitController over a TCP Connection to the
 * local Device. Each test checks both the requests the Device records and the values the view
 * model shows. Activating the view sends a 0x3A request and sets IsOffline, and deactivating sends
 * 0x3B and clears it. Between these, port-B bit writes, analog output writes and the calibration
 * flyout each produce their own request. Polled inputs arrive asynchronously, so WaitFor retries a
 * check before asserting it. xUnit builds a new instance per test, so each test gets its own
 * Device, UI harness and view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics.Controllers;
using BelteTix.NIR.ModuleDiagnostics.ViewModels;
using NirDevice;
using Xunit;

namespace BelteTix.NIR.Tests.Diagnostics
{
    /// <summary>
    /// The I/O test screen through the diagnostics controller against the device stand-in on
    /// 127.0.0.1:8888.
    /// </summary>
    [Collection("NirDevice")]
    public class IOtestTests : IDisposable
    {
        private readonly Device _device = new Device();
        private readonly DiagnosticsUi _ui = new DiagnosticsUi();
        private readonly IOtestViewModel _ioTest;

        public IOtestTests()
        {
            var controller = new DiagnosticRabbitController(new NirControllerContext(new Connection("127.0.0.1", 2000)), _ui.Events);
            _ioTest = new IOtestViewModel(_ui.Events, controller, _ui.Flyouts);
        }

        public void Dispose()
        {
            _ioTest.Dispose();
            _device.Dispose();
        }

        /// <summary>
        /// Tries the condition up to 100 times, 50 ms apart (about 5 s), then asserts it once more,
        /// so a condition still false after the last try fails the test instead of returning
        /// quietly.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void OutputsAreWrittenAndInputsPolledWhileMeasuringIsStopped()
        {
            _device.Start();
            _ioTest.IsActive = true;
            Assert.True(_ioTest.IsOffline);
            Assert.NotNull(_device.LastRequest(0x3A));

            // Checking bits 1 and 6 sets 0b0100_0010 = 0x42, which is the second byte of the 0x4E
            // request asserted next.
            _ioTest.PortBBit1IsChecked = true;
            _ioTest.PortBBit6IsChecked = true;
            Assert.Equal(new byte[] { 0x4E, 0x42, 0 }, _device.LastRequest(0x4E));
            // The stand-in answers the read with what was written.
            WaitFor(() => Equals(_ioTest.PortBBit6.CurrentValue, true));
            Assert.Equal(new object[] { false, true, false, false, false, false, true, false }, new[] { _ioTest.PortBBit0, _ioTest.PortBBit1,
                _ioTest.PortBBit2, _ioTest.PortBBit3, _ioTest.PortBBit4, _ioTest.PortBBit5, _ioTest.PortBBit6, _ioTest.PortBBit7 }.Select(x => x.CurrentValue));

            // Output 2 appears as 1 in the channel byte, and 12.5 goes out as 125, that is in
            // tenths.
            _ioTest.Ao2Value = 12.5;
            Assert.Equal(new byte[] { 0x4C, 1, 125, 0, 0 }, _device.LastRequest(0x4C));

            _ioTest.IsActive = false;
            Assert.False(_ioTest.IsOffline);
            Assert.NotNull(_device.LastRequest(0x3B));
        }

        [Fact]
        public void PollingEndsWhenTheViewIsLeftDuringARead()
        {
            _device.Start();
            // The view is left while the first read's inputs are being shown.
            _ioTest.PortBBit0.PropertyChanged += (sender, args) => _ioTest.IsActive = false;
            _ioTest.IsActive = true;
            // IsOffline clearing shows the PropertyChanged handler has already deactivated the
            // view during the first read.
            WaitFor(() => !_ioTest.IsOffline);

            // After this preset any further read would report bit 0 as set, so bit 0 still false
            // after 1.5 s shows polling stopped when the view was left.
            _device.Preset("4D 1=01");
            Thread.Sleep(1500);
            Assert.False((bool)_ioTest.PortBBit0.CurrentValue);
        }

        [Fact]
        public void CalibrationFlyoutDrivesTheChannelAndWritesTheCalibration()
        {
            _device.Start();
            // Registers the flyout view model under the key IOtestViewModel navigates with, so
            // OpenFlyout can find it.
            _ui.RegisterForNavigation<CalibrateAoChannelViewModel>(IOtestViewModel.CalibrateAoKey);
            _ioTest.IsActive = true;

            _ioTest.CalibrateChannelCmd.Execute("1");
            var calibrate = _ui.OpenFlyout<CalibrateAoChannelViewModel>();
            Assert.Equal(("Calibrate Channel 1", true, true), (calibrate.Header, calibrate.IsModal, calibrate.IsOpen));
            // Low drives channel 1 to 40 and High to 200, which in tenths are the 4 and 20 mA
            // setpoints.
            calibrate.SetOutputChCmd.Execute("Low");
            Assert.Equal(new byte[] { 0x4C, 1, 40, 1, 0 }, _device.LastRequest(0x4C));
            calibrate.SetOutputChCmd.Execute("High");
            Assert.Equal(new byte[] { 0x4C, 1, 200, 1, 0 }, _device.LastRequest(0x4C));
            calibrate.LowValueActual = 4.1;
            calibrate.HighValueActual = 19.8;
            // Accepting sends a 0x34 request whose bytes after the first hold the channel, then
            // 16-bit little-endian values. These are 0x0190 = 400 and 0x019A = 410 for the low
            // setpoint and the 4.1 reading, and 0x07D0 = 2000 and 0x07BC = 1980 for the high
            // setpoint and 19.8. Accepting then closes the flyout and empties the flyout region.
            calibrate.AcceptCalibrationCmd.Execute();

            // Channel 1; setpoints 4 and 20 mA and the measured values, in hundredths.
            Assert.Equal(new byte[] { 1, 0x90, 0x01, 0x9A, 0x01, 0xD0, 0x07, 0xBC, 0x07 }, _device.LastRequest(0x34).Skip(1).Take(9));
            Assert.False(calibrate.IsOpen);
            Assert.Empty(_ui.RegionManager.Regions[BelteTix.FlyoutManager.FlyoutRegionNames.FlyoutRegion].Views);
        }

        [Fact]
        public void AnOfflineControllerIsReported()
        {
            // The Device is never started here, so activation fails. The error surfaces through
            // ExceptionRaisedEvent rather than as a thrown exception, and IsOffline stays false.
            var errors = new List<Exception>();
            _ui.Events.GetEvent<ExceptionRaisedEvent>().Subscribe(e => errors.Add(e.Exception));

            _ioTest.IsActive = true;

            Assert.False(_ioTest.IsOffline);
            Assert.IsType<ControllerException>(errors[0]);
        }
    }
}
