/*
 * Drives each configuration page's view model against a Device started for each test. Every page
 * goes through one ConfigRabbitController built on a NirControllerContext, and the tests also use
 * that context directly to seed and read back controller data. A typical test seeds data through
 * the context, opens a page by setting IsActive, edits through the view model, runs its command
 * and reads the controller again. Some commands finish after Execute returns, so Until polls for
 * their result. Failures reach the tests through the two exception events collected in _errors,
 * and stopping the device is how the offline paths are reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using BelteTix.NIR.ModuleConfig.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using NirDevice;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;
using static BelteTix.WpfUserControls.Helpers.ButtonHelper;

namespace BelteTix.NIR.Tests.Config
{
    /// <summary>
    /// Each configuration page's job through its view model and the shared ConfigRabbitController,
    /// against the device stand-in on 127.0.0.1:8888, which each test starts afresh.
    /// </summary>
    [Collection("NirDevice")]
    public class ConfigPageTests : IDisposable
    {
        /// <summary>
        /// Started in the constructor and disposed in Dispose; tests stop it before opening or
        /// saving a page to reach the failure paths.
        /// </summary>
        private readonly Device _device = new Device();
        /// <summary>
        /// Used by the tests to seed and verify; _rabbit wraps this same instance, so data written
        /// here is what the pages read.
        /// </summary>
        private readonly NirControllerContext _context = new NirControllerContext(new Connection("127.0.0.1", 2000));
        private readonly EventAggregator _events = new EventAggregator();
        /// <summary>
        /// Records the titles of the dialogs pages show and lets tests set the Answer or cancel a
        /// progress dialog.
        /// </summary>
        private readonly Dialogs _dialogs = new Dialogs();
        private readonly ConfigRabbitController _rabbit;
        /// <summary>
        /// Filled by the two exception subscriptions; the handlers and the firmware test's polling
        /// check take a lock on it before touching it.
        /// </summary>
        private readonly List<Exception> _errors = new List<Exception>();

        public ConfigPageTests()
        {
            _device.Start();
            _rabbit = new ConfigRabbitController(_context, _events);
            // Both error events go into one list, so tests can count failures whichever event a
            // page raises.
            _events.GetEvent<ExceptionRaisedEvent>().Subscribe(e => { lock (_errors) _errors.Add(e.Exception); });
            _events.GetEvent<HistoryExceptionRaisedEvent>().Subscribe(e => { lock (_errors) _errors.Add(e.Exception); });
        }

        public void Dispose() => _device.Dispose();

        /// <summary>
        /// Checks the condition up to 200 times, 50 ms apart (about ten seconds), then asserts it
        /// once more, so a condition that never holds fails the test instead of hanging.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        [Fact]
        public void ProductsAreListedAndEditsAreToldFromTheControllerCopy()
        {
            // ProductCount 2 sets how many product slots are listed; slots 0 and 1 are then
            // filled.
            _context.WriteSystemVariables(new SystemVariables { ProductCount = 2 });
            _context.UpdateProductAt(0, new ProductData { ProductLabel = "Oats" });
            // CalFilter 1 is expected to show as FilterNames.M2 on the calibration page.
            var wheat = new ProductData { ProductLabel = "Wheat", CalFilter = 1 };
            // The values at index 3 are expected to appear as the first calibration entry,
            // displayed as number 4.
            wheat.SensorValues[3] = 2.5;
            wheat.EngScaleValue[3] = 12;
            _context.UpdateProductAt(1, wheat);
            // The registrations the App and ModuleConfigInit make.
            var container = new UnityContainerExtension();
            container.RegisterInstance<IEventAggregator>(_events);
            container.RegisterInstance<INirControllerContext>(_context);
            container.RegisterInstance<IDialogCoordinator>(_dialogs);
            container.RegisterSingleton(typeof(ConfigRabbitController), typeof(ConfigRabbitController));

            // Resolving the shell also builds its list and detail view models; setting IsActive is
            // what loads the products.
            var shell = container.Resolve<ProductShellViewModel>();
            shell.IsActive = true;
            var list = shell.ProductListViewModel;
            var detail = shell.ProductDetailViewModel;
            // Each product is shown as its one-based slot and label, for example slot 0 holding
            // Oats gives "1: Oats".
            Assert.Equal(new[] { "1: Oats", "2: Wheat" }, list.Products.Select(p => p.ProductData.ToString()));

            list.SelectedProduct = list.Products[1];
            var calibration = detail.ProductCalibrationViewModel;
            Assert.Equal(("Wheat", true, FilterNames.M2), (detail.CurrentProduct.ProductLabel, detail.IsEnabled, calibration.FilterSelected));
            Assert.Equal((4, 2.5, 12.0), (calibration.CalibrationEntries[0].DisplayIndex, calibration.CalibrationEntries[0].RawValue, calibration.CalibrationEntries[0].ScaledValue));

            // Each call hands its answer to the callback; both allow navigation, but only the one
            // after an edit shows the unsaved-changes prompt.
            var answers = new List<bool>();
            detail.ConfirmNavigationRequest(null, answers.Add);
            detail.CurrentProduct.HighSetpoint = 9;
            detail.ConfirmNavigationRequest(null, answers.Add);
            Assert.Equal(new[] { true, true }, answers);
            Assert.Equal(new[] { "Unsaved changes" }, _dialogs.Titles);
            // The list item reports the edit, judged against the controller's original copy of the
            // product.
            Assert.True(list.Products[1].IsChanged);

            // Clearing the selection must also clear the calibration page rather than leave the
            // previous product's entries.
            list.SelectedProduct = null;
            Assert.False(detail.IsEnabled);
            Assert.Empty(calibration.CalibrationEntries);
        }

        /// <summary>
        /// The detail page's save refreshes through WPF's Application, which Mono lacks: its
        /// controller call runs here on the product the list shows.
        /// </summary>
        [Fact]
        public void ImportedProductIsSavedIntoTheSelectedProduct()
        {
            _context.WriteSystemVariables(new SystemVariables { ProductCount = 2 });
            _context.UpdateProductAt(0, new ProductData { ProductLabel = "Oats" });
            _context.UpdateProductAt(1, new ProductData { ProductLabel = "Barley" });
            var container = new UnityContainerExtension();
            container.RegisterInstance<IEventAggregator>(_events);
            container.RegisterInstance<IDialogCoordinator>(_dialogs);
            // The existing _rabbit is registered as the instance, so the test can call it directly
            // after the import.
            container.RegisterInstance(_rabbit);
            var shell = container.Resolve<ProductShellViewModel>();
            shell.IsActive = true;
            var list = shell.ProductListViewModel;
            // Exports product 2 to a temp file, then imports that file while product 1 is
            // selected.
            var file = Path.GetTempFileName();
            list.SelectedProduct = list.Products[1];
            list.ExportProductCmd.Execute(file);
            list.SelectedProduct = list.Products[0];
            list.ImportProductCmd.Execute(file);
            File.Delete(file);

            // The call the detail page's save makes: its current model, now holding the imported
            // data, goes to the controller.
            _rabbit.SaveProduct(shell.ProductDetailViewModel.CurrentModel.ProductData);
            // Slot 0 now holds the imported Barley and slot 1 is unchanged, so the import landed
            // on the selected product.
            Assert.Equal(("Barley", "Barley"), (_context.ReadProductAt(0).ProductLabel, _context.ReadProductAt(1).ProductLabel));
        }

        [Fact]
        public async Task SystemSetupIsSavedFromTheUnsavedChangesPromptAndReadBack()
        {
            // The clock is set far from the PC's time, so MatchClockToPcCommand's effect can be
            // seen.
            _context.ControllerClock = new DateTime(2024, 3, 15, 10, 30, 0);
            _context.WriteSystemVariables(new SystemVariables { ControllerName = "Line 1", ProductCount = 2 });
            var page = new SystemSetupViewModel(_rabbit, _events, _dialogs) { IsActive = true };
            Assert.Equal("Line 1", page.SystemVariables.ControllerName);

            page.SystemVariables.ControllerName = "Line 2";
            // The location range is edited through the page; the read-back shows it reaches
            // SystemVariables.
            page.LocationMin = -5;
            page.LocationMax = 40;
            page.OptionalLabelSettings2.LabelTitle = "Crew";
            page.OptionalLabelSettings2.Labels[29] = "Night";
            page.OptionalLabelSettings3.IsEnabled = true;
            page.MatchClockToPcCommand.Execute();
            // Answering Affirmative to the unsaved-changes prompt makes leaving the page save it.
            _dialogs.Answer = MessageDialogResult.Affirmative;
            var answers = new List<bool>();
            page.ConfirmNavigationRequest(null, answers.Add);
            // The save runs after the prompt returns, and the button reaching Success marks that
            // it finished.
            await Until(() => page.ButtonState == SaveButtonState.Success);
            page.IsActive = false;

            var read = _context.ReadSystemVariables();
            Assert.Equal(("Line 2", 2, -5, 40), (read.ControllerName, (int)read.ProductCount, (int)read.LocationMin, (int)read.LocationMax));
            // Label set 1 was never written and reads as empty; set 2 carries its title and label
            // but stays disabled; set 3 is only enabled.
            Assert.Equal(("", "Crew", "Night", false, true), (_context.OptionalLabel1Settings.LabelTitle, _context.OptionalLabel2Settings.LabelTitle,
                _context.OptionalLabel2Settings.Labels[29], _context.OptionalLabel2Settings.IsEnabled, _context.OptionalLabel3Settings.IsEnabled));
            // The clock now matches the PC's time, allowing two minutes back and one forward.
            Assert.InRange(_context.ControllerClock, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));
            // After the save, leaving again is approved without a prompt: Titles still holds a
            // single entry.
            page.ConfirmNavigationRequest(null, answers.Add);
            Assert.Equal(new[] { true, true }, answers);
            Assert.Equal(new[] { "Unsaved changes" }, _dialogs.Titles);
        }

        /// <summary>
        /// Opened while the controller is away, the page has no label settings, and writing them
        /// once the controller is back throws past the page's own catches.
        /// </summary>
        [Fact]
        public async Task SaveThatThrowsReturnsTheButtonToItsFirstState()
        {
            // Opening and closing the page while the device is stopped leaves it without label
            // settings.
            _device.Stop();
            var page = new SystemSetupViewModel(_rabbit, _events, _dialogs) { IsActive = true };
            page.IsActive = false;
            _device.Start();
            // Polled until the state leaves InProcess; the page must fall back to Disabled, not
            // Success, and must not stay busy.
            page.UpdateControllerCmd.Execute();
            await Until(() => page.ButtonState != SaveButtonState.InProcess);
            Assert.Equal(SaveButtonState.Disabled, page.ButtonState);
        }

        [Fact]
        public void ControllerIpIsSavedOnlyWhenValid()
        {
            // Seeds DHCP settings, so the page opens in DHCP mode with the controller's host name
            // and mask.
            _context.IpAddressInfo = new IpAddressInfo { DnsHostName = "nir0", IpAddress = IPAddress.Loopback, NetMask = IPAddress.Parse("255.0.0.0"), Gateway = IPAddress.Loopback, DhcpEnable = true };
            var page = new ChangeControllerIpViewModel(_events, _rabbit) { IsActive = true };
            Assert.Equal((IpType.Dhcp, "nir0", "255.0.0.0"), (page.IpAddressType, page.DnsHostname, page.SubnetStr));

            page.IpAddressType = IpType.Static;
            // An octet out of range: the save is refused without a message and the controller
            // keeps DHCP.
            page.IpAddressStr = "300.1.1.1";
            page.SaveCommand.Execute();
            Assert.True(string.IsNullOrEmpty(page.UserMsg));
            Assert.True(_context.IpAddressInfo.DhcpEnable);

            // With a valid address, mask and gateway the save writes static settings and keeps the
            // host name.
            page.IpAddressStr = "192.168.1.20";
            page.SubnetStr = "255.255.255.0";
            page.GatewayStr = "192.168.1.1";
            page.SaveCommand.Execute();
            Assert.Equal("Saved to the controller.", page.UserMsg);
            var ip = _context.IpAddressInfo;
            Assert.Equal((false, "192.168.1.20", "255.255.255.0", "192.168.1.1", "nir0"), (ip.DhcpEnable, ip.IpAddress.ToString(), ip.NetMask.ToString(), ip.Gateway.ToString(), ip.DnsHostName));
        }

        [Fact]
        public async Task FirmwareIsSentInZeroPaddedBlocksFlaggedOnTheLast()
        {
            // 1300 bytes, each between 1 and 251 (i % 251 + 1), so none is zero and the padding
            // can be told apart from the image.
            var image = Enumerable.Range(0, 1300).Select(i => (byte)(i % 251 + 1)).ToArray();
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, image);
            try
            {
                var page = new UpdateControllerFirmwareViewModel(_rabbit, _events, _dialogs) { IsActive = true };
                // The page reads the version when activated; the command stays disabled until a
                // file path is set.
                Assert.Equal("v1.49", page.CurrentVersion);
                Assert.False(page.UpdateFirmwareCmd.CanExecute());
                page.FirmwareFilePath = file;
                page.UpdateFirmwareCmd.Execute();

                // The third block ends the image: reboot and use-new flags, then zeros.
                await Until(() => _device.LastRequest(0x78)?[1] == 6);
                // In 512-byte blocks the image needs three: bytes 0–511, 512–1023 and 1024–1299.
                // The last block carries 276 image bytes followed by 3 * 512 - 1300 = 236 zeros.
                // Byte 1 of the request is the flag and the payload starts at byte 2.
                Assert.Equal(image.Skip(1024).Concat(new byte[3 * 512 - 1300]), _device.LastRequest(0x78).Skip(2));
                Assert.Equal(new[] { "Firmware update in progress" }, _dialogs.Titles);
                // Closes the progress dialog the upload opened.
                _dialogs.CancelProgress();
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task FailedFirmwareUploadIsReportedWithoutSuccessMessage()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // The page is built before the device stops, so the failure comes from the upload
            // itself.
            var page = new UpdateControllerFirmwareViewModel(_rabbit, _events, _dialogs) { FirmwareFilePath = file };
            _device.Stop();
            try
            {
                page.UpdateFirmwareCmd.Execute();
                // The failure arrives as one published ControllerException, after the progress
                // dialog was shown.
                await Until(() => { lock (_errors) return _errors.Count > 0; });
                Assert.IsType<ControllerException>(_errors.Single());
                Assert.Equal(new[] { "Firmware update in progress" }, _dialogs.Titles);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task AutoShiftsAreWrittenAndReadBack()
        {
            // Seeds one enabled shift at 6:00 to check that the page loads existing data.
            _context.WriteAutoShiftData(new AutoShiftData { Rotation1Shift1Day1Enabled = true, Rotation1Shift1Day1StartHour = 6 });
            var page = new SetupAutoShiftsViewModel(_rabbit, _events, _dialogs) { IsActive = true };
            // Each rotation and shift list holds seven entries, one per day, so index 6 is day 7.
            Assert.Equal(7, page.R2S3ViewModels.Count);
            // Start times sit on a fixed date; only the hour and minute matter.
            Assert.Equal((true, new DateTime(2000, 1, 1, 6, 0, 0)), (page.R1S1ViewModels[0].Enabled, page.R1S1ViewModels[0].TimeStart));

            page.R1S3ViewModels[6].Enabled = true;
            page.R1S3ViewModels[6].TimeStart = new DateTime(2000, 1, 1, 22, 45, 0);
            page.R2S1ViewModels[0].Enabled = true;
            page.R2S1ViewModels[0].TimeStart = new DateTime(2000, 1, 1, 14, 30, 0);
            page.UpdateControllerCmd.Execute();
            await Until(() => page.ButtonState == SaveButtonState.Success);

            var read = _context.ReadAutoShiftData();
            // The seeded shift survives the save, so the page writes its whole loaded state, not
            // only the edited entries.
            Assert.Equal((true, 22, 45, true), (read.Rotation1Shift3Day7Enabled, (int)read.Rotation1Shift3Day7StartHour, (int)read.Rotation1Shift3Day7StartMinute, read.Rotation1Shift1Day1Enabled));
            Assert.Equal((true, 14, 30), (read.Rotation2Shift1Day1Enabled, (int)read.Rotation2Shift1Day1StartHour, (int)read.Rotation2Shift1Day1StartMinute));
        }

        /// <summary>
        /// The optimize page itself holds a WPF Visibility and cannot load under Mono: its reads and
        /// its save run here through the shared controller, and its SPC event feeds the raw values panel.
        /// </summary>
        [Fact]
        public void OptimizeProductReadsPresetSpcAndTallyAndSavesTheProduct()
        {
            _context.UpdateProductAt(0, new ProductData { ProductLabel = "Oats", CalFilter = 1 });
            _device.Preset("60 269=D2 04 277=07 749=2E 16 757=09");
            _device.Preset("52 403=02");
            var raw = new RawSensorValuesViewModel(_events);

            var product = _rabbit.ReadCurrentProduct();
            Assert.Equal(1.49, _rabbit.Version.Version);
            // The event carries the actual SPC data together with the product; the raw values
            // panel takes its LOP and two calibration values from it.
            _events.GetEvent<NewSpcDataEvent>().Publish(new SpcDataArgs(_rabbit.ReadSpcDataActual(), product));
            Assert.Equal((9, 1234u, 5678u), (raw.LopValue, raw.Cal1Value, raw.Cal2Value));
            Assert.Equal(2, _rabbit.ReadSampleTally().AlarmCounts.LopCount);
            Assert.Equal(1, _device.LastRequest(0x52)[1]);
            // Clearing the tally is expected to send request 0x53 to the device.
            _rabbit.ClearSampleTally();
            Assert.NotNull(_device.LastRequest(0x53));

            // The save must update both the controller and ProductDatasOrig, storing a copy rather
            // than the caller's object.
            product.HighSetpoint = 9.5;
            _rabbit.SaveProduct(product);
            Assert.Equal(9.5, _context.ReadProductAt(0).HighSetpoint);
            Assert.Equal(9.5, _rabbit.ProductDatasOrig[0].HighSetpoint);
            Assert.NotSame(product, _rabbit.ProductDatasOrig[0]);
        }

        [Fact]
        public void OfflineControllerIsReportedByEachPage()
        {
            // With the device stopped, each page's load fails once: system setup, IP and auto
            // shifts give three errors, and the shift list stays empty.
            _device.Stop();
            var systemSetup = new SystemSetupViewModel(_rabbit, _events, _dialogs) { IsActive = true };
            systemSetup.IsActive = false;
            new ChangeControllerIpViewModel(_events, _rabbit).IsActive = true;
            var shifts = new SetupAutoShiftsViewModel(_rabbit, _events, _dialogs) { IsActive = true };

            Assert.Equal(3, _errors.Count);
            Assert.All(_errors, e => Assert.IsType<ControllerException>(e));
            Assert.Empty(shifts.R1S1ViewModels);
        }
    }
}
