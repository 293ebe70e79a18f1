/*
 * Tests NirControllerContext end to end: each test starts a fresh Device on the loopback port, and
 * the context sends its commands to it over a Connection. Most tests write settings and read them
 * back; others preset the bytes the device replies with and check what the context parses, or
 * inspect the request bytes the device last received for a command. Failure tests stop the device,
 * reject a write or send a short reply, and expect a ControllerException.
 * ControllerByteLayoutTests exercises class maps, commands and SensorReading helpers directly,
 * with no device.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Audit;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Controller.Helper;
using NirDevice;
using Xunit;

namespace BelteTix.NIR.Tests.Controller
{
    /// <summary>
    /// Every job of NirControllerContext through RabbitTcpClient against the device stand-in on
    /// 127.0.0.1:8888, which each test starts afresh.
    /// </summary>
    [Collection("NirDevice")]
    public class NirControllerContextTests : IDisposable
    {
        private const string Host = "127.0.0.1";
        /// <summary>
        /// Reply timeout in milliseconds handed to each Connection.
        /// </summary>
        private const int Timeout = 2000;
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own Device and
        /// context; the shared collection keeps these tests from running in parallel, as they all
        /// use the same port.
        /// </summary>
        private readonly Device _device = new Device();
        private readonly NirControllerContext _context = new NirControllerContext(new Connection(Host, Timeout));

        public NirControllerContextTests()
        {
            _device.Start();
        }

        /// <summary>
        /// Releases the device after each test, freeing the port for the next test's Device.
        /// </summary>
        public void Dispose() => _device.Dispose();

        [Fact]
        public void VersionAndConnectionTest()
        {
            Assert.Equal(1.49, _context.Version.Version);
            Assert.True(_context.TestConnection());
        }

        [Fact]
        public void NetworkIoAndIndexSettingsAreReadBack()
        {
            _context.DioStatus = new Opto22States { Dio00 = true, Dio09 = true };
            _context.IpAddressInfo = new IpAddressInfo { DnsHostName = "nir1", IpAddress = IPAddress.Loopback, NetMask = IPAddress.Parse("255.0.0.0"), DhcpEnable = true, Gateway = IPAddress.Loopback };
            _context.RunIndexes = new RunIndexes { RunStartPrimaryIndex = 300, RunStartSecondaryIndex = -2, RunEndIndex = 3908 };
            _context.AutoShiftCurrentRotation = new AutoShiftCurrentRotation { Week = 2, Rotation = 1 };

            var dio = _context.DioStatus;
            // Only the two bits that were set come back true; the unset neighbours Dio01 and Dio08
            // stay false, so set bits are not shifted.
            Assert.True(dio.Dio00 && dio.Dio09 && !dio.Dio01 && !dio.Dio08);
            var ip = _context.IpAddressInfo;
            Assert.Equal(("nir1", IPAddress.Loopback, IPAddress.Parse("255.0.0.0"), true), (ip.DnsHostName, ip.IpAddress, ip.NetMask, ip.DhcpEnable));
            var indexes = _context.RunIndexes;
            Assert.Equal((300, -2, 3908), (indexes.RunStartPrimaryIndex, indexes.RunStartSecondaryIndex, indexes.RunEndIndex));
            Assert.Equal(2, _context.AutoShiftCurrentRotation.Week);
        }

        [Fact]
        public void SystemVariablesAndClockAreReadBack()
        {
            _context.WriteSystemVariables(new SystemVariables { ControllerName = "Line 1", MotorRpm = 1500, ProductCount = 3, IsExtTrigger = true, LocationMin = -5 });
            _context.ControllerClock = new DateTime(2024, 3, 15, 10, 30, 0);

            var systemVariables = _context.ReadSystemVariables();
            // The numeric fields are cast to int so the tuple compares against int literals;
            // LocationMin of -5 checks that a signed value survives.
            Assert.Equal(("Line 1", 1500, 3, true, -5), (systemVariables.ControllerName, (int)systemVariables.MotorRpm, (int)systemVariables.ProductCount, systemVariables.IsExtTrigger, (int)systemVariables.LocationMin));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), _context.ControllerClock);
        }

        [Fact]
        public void OptionalLabelsAreReadBackPerSet()
        {
            // Builds a distinct set for each label slot, writing entry 29 too, so a mix-up between
            // the three sets shows as a wrong title.
            OptionalLabelSettings Labels(string title)
            {
                var settings = new OptionalLabelSettings { IsEnabled = true, LabelTitle = title };
                settings.Labels[29] = title + " last";
                return settings;
            }
            _context.OptionalLabel1Settings = Labels("Grade");
            _context.OptionalLabel2Settings = Labels("Crew");
            _context.OptionalLabel3Settings = Labels("Lot");

            // Each set is read back on its own after all three were written, so a later write
            // overwriting an earlier set would be caught.
            foreach (var (settings, title) in new[] { (_context.OptionalLabel1Settings, "Grade"), (_context.OptionalLabel2Settings, "Crew"), (_context.OptionalLabel3Settings, "Lot") })
                Assert.Equal((true, title, title + " last"), (settings.IsEnabled, settings.LabelTitle, settings.Labels[29]));
        }

        [Fact]
        public void AutoShiftDataIsReadBack()
        {
            var autoShift = new AutoShiftData { Count = 3, CurrentIndex = 1, WeeksPerRotation = 2, Rotation1Shift3Day7Enabled = true };
            autoShift.ShiftLabels[9] = "Night";
            _context.WriteAutoShiftData(autoShift);

            var read = _context.ReadAutoShiftData();
            // Shift3Day7 set and Shift1Day1 left false show that each day flag lands in its own
            // place.
            Assert.Equal((3, 1, 2, true, false, "Night"), (read.Count, read.CurrentIndex, read.WeeksPerRotation, read.Rotation1Shift3Day7Enabled, read.Rotation1Shift1Day1Enabled, read.ShiftLabels[9]));
        }

        [Fact]
        public void ProductsAreReadBackPerIndex()
        {
            var product = new ProductData { ProductLabel = "Oats", UnitOfMeasureLabel = "%", MinScaledValue = -1.5, MaxScaledValue = 42.125, SensorMode = ProductData.SensorCompositeMode.Maximum, EnableHighAlarm = true };
            product.SensorValues[9] = 1.234;
            _context.UpdateProductAt(3, product);

            // The read product's Index is 3 although none was set on the written one: it comes
            // from the slot that was read.
            var read = _context.ReadProductAt(3);
            Assert.Equal((3, "Oats", "%", -1.5, 42.125, ProductData.SensorCompositeMode.Maximum, true, 1.234), (read.Index, read.ProductLabel, read.UnitOfMeasureLabel, read.MinScaledValue, read.MaxScaledValue, read.SensorMode, read.EnableHighAlarm, read.SensorValues[9]));
            // An unwritten slot reads back with an empty label.
            Assert.Equal("", _context.ReadProductAt(2).ProductLabel);
        }

        [Fact]
        public void ActiveProductIsReadBackAfterEitherSet()
        {
            _context.SetActiveProduct(new ActiveProductArgs { ProductIndex = 4, ShiftIndex = 1, Option3LabelIndex = 7, Note1 = "Start", Note2 = "Dry" });
            var active = _context.GetActiveProduct();
            Assert.Equal((4, 1, 7, "Start", "Dry"), (active.ProductIndex, active.ShiftIndex, active.Option3LabelIndex, active.Note1, active.Note2));

            // SetActiveProductTo changes only the product index; Note1 from the earlier full set
            // stays "Start".
            _context.SetActiveProductTo(6);
            Assert.Equal((6, "Start"), (_context.GetActiveProduct().ProductIndex, _context.GetActiveProduct().Note1));
        }

        [Fact]
        public void LiveReadingsAreParsedFromTheDeviceReply()
        {
            // Each preset fixes the reply bytes the device gives to one command; the checks below
            // show the values the context parses out of them.
            _device.Preset("50 1=04 3=05 06 103=02 00 00 00 137=39 30 00 00 141=FA 00");
            _device.Preset("60 1=04 5=E8 03 205=FA 00 221=03 261=D2 04 701=04 1181=07");
            _device.Preset("52 3=0A 403=01 437=39 30 453=D2 04");
            _device.Preset("54 1=18 03 0F 0A 1E 6=41 42 78=4E 31");

            var spc = _context.GetSpcData();
            Assert.Equal((true, 5, 6, 2, 12.345, 25.0), (spc.HasAlarm, (int)spc.SpcDataPts[0], (int)spc.SpcDataPts[1], spc.AlarmCounts.LopCount, spc.LastValue, spc.ProductTemp));
            var actual = _context.GetSpcActualData();
            Assert.Equal((true, 1000, 25.0, 3, 1.234, 4, 7), (actual.HasAlarm, (int)actual.LocationData[0], actual.ProductTemp, actual.AlarmCountsM1.LopCount, actual.ProcessValuesM1.MinScaledValue, actual.AlarmCountsM2.LopCount, (int)actual.CommunicationStats.SentMsgCount));

            // Current and sample tallies share one command and one preset reply, told apart only
            // by the selector byte after the command byte: 0 for current, 1 for sample.
            foreach (var (read, selector) in new (Func<TallyData>, int)[] { (_context.GetCurrentTally, 0), (_context.GetSampleTally, 1) })
            {
                var tally = read();
                Assert.Equal(selector, _device.LastRequest(0x52)[1]);
                Assert.Equal((10.0, 1, 12.345, 1.234), (tally.Histogram[0], tally.AlarmCounts.LopCount, tally.LastValue, tally.MinScaledValue));
            }
            // Run info works the same way over its own command, so both readers must give
            // identical values from the one preset.
            foreach (var (read, selector) in new (Func<CurrentRunInfo>, int)[] { (_context.GetCurrentRunInfo, 0), (_context.GetSampleRunInfo, 1) })
            {
                var run = read();
                Assert.Equal(selector, _device.LastRequest(0x54)[1]);
                Assert.Equal((new DateTime(2024, 3, 15, 10, 30, 0), "AB", "N1"), (run.StartDate, run.OptLabel1Title, run.Note1));
            }
        }

        [Fact]
        public void SensorAlarmAndPayloadReadingsAreParsed()
        {
            _device.Preset("4A 14=01 31 24=FA 00 30=DC 05");
            _device.Preset("4B 1=02 3=18 03 0F 12=53 4E 31");
            _device.Preset("4F 3=01 02 18 03 0F 0A 1E 00 64 00 00 00 01");

            var reading = _context.ReadSensorAt(5, 3);
            // The request carries the two arguments straight after the command byte: 5, then 3.
            Assert.Equal(new byte[] { 0x4A, 5, 3 }, _device.LastRequest(0x4A));
            Assert.Equal((5, 1, 49, 25.0, 1500), ((int)reading.Rs485Address, (int)reading.VersionMajor, (int)reading.VersionMinor, reading.ProductTemp, (int)reading.MotorRpm));
            var config = _context.ReadSensorConfigAt(5);
            Assert.Equal((5, 2, new DateTime(2024, 3, 15), "SN1"), ((int)config.Rs485Address, (int)config.VersionMajor, config.CalibrationDate, config.SerialNoIrCell));
            var alarm = _context.ReadAlarms().AlarmEvents[0];
            Assert.Equal((1, AlarmType.HighSensorTempFlag, new DateTime(2024, 3, 15, 10, 30, 0), 100.0, true), ((int)alarm.DeviceId, alarm.AlarmType, alarm.Timestamp, alarm.Value, alarm.IsActive));
            Assert.NotNull(_context.TestLargePayload());
        }

        [Fact]
        public void PrimaryRunsArePoppedUntilTheEndOfTheStack()
        {
            _device.Preset("46 1=01 2=50 31 622=05 774=18 03 0F 0A 1E 784=07");
            _device.Preset("46 1=01 784=08");

            // The first pop returns report 7; GetAllPrimaryRuns then collects what is left, report
            // 8 alone, and a further pop returns null once the stack is empty.
            var run = _context.GetNextPrimaryRun();
            Assert.Equal((7, "P1", 5, new DateTime(2024, 3, 15, 10, 30, 0)), ((int)run.ReportId, run.ProductData.ProductLabel, run.LopCount, run.DateStart));
            Assert.Equal(new[] { 8 }, _context.GetAllPrimaryRuns().Select(r => (int)r.ReportId));
            Assert.Null(_context.GetNextPrimaryRun());
        }

        [Fact]
        public void ActionsAndWritesSendTheirArguments()
        {
            _context.StartOnlineMeasurement();
            _context.StopOnlineMeasurement();
            _context.ClearCommCounters();
            _context.ClearErrors();
            _context.ClearSampleTally();
            _context.ResetToFactoryDefaults();
            _context.ResetLampHourMeter(4);
            _context.WriteSensorGainConfig(3, new SensorGainConfig { SensorGainRaw = 9 });
            _context.SetAnalogOutput(2, 12.5, true);
            _context.UpdateAoCalSettings(new AoCalibrationSettings { ChannelNo = 1, LowSp = 4, LowActual = 4.02, HighSp = 20, HighActual = 19.5 });
            _context.UpdateFirmware(new UpdateFirmwareArgs { IsReboot = true, Data = Enumerable.Range(0, 512).Select(i => (byte)i).ToArray() });

            // Each parameterless action reaches the device as a request with its own command byte.
            Assert.All(new byte[] { 0x3B, 0x3A, 0x49, 0x51, 0x53, 0x38 }, command => Assert.NotNull(_device.LastRequest(command)));
            // ResetLampHourMeter sends its argument 4 as the single byte after the command.
            Assert.Equal(new byte[] { 0x30, 4 }, _device.LastRequest(0x30));
            // WriteSensorGainConfig puts its first argument 3 and the raw gain 9 in the two bytes
            // after the command.
            Assert.Equal(new byte[] { 3, 9 }, _device.LastRequest(0x59).Skip(1).Take(2));
            // 12.5 goes out as 125, the value times ten, followed by 1 for true and a trailing 0.
            Assert.Equal(new byte[] { 0x4C, 2, 125, 1, 0 }, _device.LastRequest(0x4C));
            // Calibration points go out times 100 as 16-bit little-endian values after channel 1:
            // 4 becomes 400 (0x0190), 4.02 becomes 402, 20 becomes 2000 (0x07D0) and 19.5 becomes
            // 1950.
            Assert.Equal(new byte[] { 1, 0x90, 0x01, 0x92, 0x01, 0xD0, 0x07, 0x9E, 0x07 }, _device.LastRequest(0x34).Skip(1).Take(9));
            var firmware = _device.LastRequest(0x78);
            // The data bytes repeat 0 to 255, so byte 257 of the request is checked against 255
            // along with bytes 1 and 2.
            Assert.Equal((2, 0, 255), (firmware[1], firmware[2], firmware[257]));
        }

        [Fact]
        public void NoDeviceIsAControllerExceptionAndTheVersionIsReadOnceItAnswers()
        {
            _device.Stop();
            // With the device stopped, a read throws ControllerException, while TestConnection
            // answers false rather than throwing.
            Assert.Throws<ControllerException>(() => _context.ReadSystemVariables());
            Assert.False(_context.TestConnection());

            _device.Start();
            // Once the device runs again, the same context reads without being rebuilt.
            Assert.NotNull(_context.GetSpcActualData());
        }

        [Fact]
        public void AWriteAnsweredWithOtherThan65IsAControllerException()
        {
            // The preset makes the reply to ResetToFactoryDefaults open with a byte other than 65,
            // the value a write expects back.
            _device.Preset("38 0=4E");
            Assert.Throws<ControllerException>(() => _context.ResetToFactoryDefaults());
        }

        [Fact]
        public void AShortReplyIsAControllerExceptionAfterTheTimeout()
        {
            _device.Stop();
            // A bare listener on the device's port accepts in place of Device, writes one byte
            // only and then holds the connection open.
            var listener = new TcpListener(IPAddress.Loopback, Device.Port);
            listener.Start();
            try
            {
                var peer = listener.AcceptTcpClientAsync().ContinueWith(accept =>
                {
                    accept.Result.GetStream().Write(new byte[] { 0 }, 0, 1);
                    return accept.Result;
                });
                var watch = Stopwatch.StartNew();
                // With a 300 ms timeout, reading Version must wait out the timeout for the rest of
                // the reply and then throw ControllerException.
                Assert.Throws<ControllerException>(() => new NirControllerContext(new Connection(Host, 300)).Version);
                Assert.True(watch.ElapsedMilliseconds >= 300);
                // Result also waits for the accept to have run before the connection is closed.
                peer.Result.Dispose();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ConnectionChangeThroughTheAppsAuditProxyReachesEveryJob()
        {
            // As the App registers it; the first connection has no host yet.
            var connection = new Connection(null, Timeout);
            var alarms = 0;
            // Wraps the context in the audit proxy, passing the same connection as the constructor
            // argument and a callback that counts alarms.
            var context = AuditLoggingFactory.CreateWithTarget<NirControllerContext>(new NirControllerContext(connection), new object[] { connection }, () => alarms++);
            // Only the 0x60 reply is preset, so the one alarm counted comes from GetSpcActualData.
            _device.Preset("60 1=04");

            // The host arrives only here; every call after it must use it, through the proxy as
            // well as the wrapped context.
            context.UpdateConnection(Host, Timeout);

            Assert.True(context.TestConnection());
            Assert.Equal(1.49, context.Version.Version);
            context.WriteSystemVariables(new SystemVariables { ControllerName = "Line 2" });
            Assert.Equal("Line 2", context.ReadSystemVariables().ControllerName);
            Assert.True(context.GetSpcActualData().HasAlarm);
            // Exactly one alarm was reported through the callback, for the one reply carrying an
            // alarm.
            Assert.Equal(1, alarms);
        }

        /// <summary>Reports firmware 1.30 and keeps the last request.</summary>
        private class Firmware130Client : IRabbitClient
        {
            public byte[] Sent;

            public Connection ControllerConnection { get; set; }

            public byte[] ExecuteCommand(params IControllerCommand[] commands)
            {
                Sent = commands[0].CommandBuffer;
                // A request starting with 0x31 gets a reply the context reads as version 1.30; any
                // other request is answered with 65, the accepted-write reply.
                return Sent[0] == 0x31 ? new byte[] { 0, 1, 30 } : new byte[] { 65 };
            }

            public bool IsValid() => true;
        }

        [Fact]
        public void AnalogOutputOnFirmware130SendsNoCalibrateByte()
        {
            var client = new Firmware130Client();
            new NirControllerContext(client).SetAnalogOutput(2, 12.5, true);
            // On this firmware the request stops after the value byte: no calibrate flag and no
            // trailing 0, unlike on the 1.49 device.
            Assert.Equal(new byte[] { 0x4C, 2, 125 }, client.Sent);
        }
    }

    /// <summary>Class maps, adapters and commands on their own, without the device.</summary>
    public class ControllerByteLayoutTests
    {
        /// <summary>
        /// NirClassMapLocator is not public, so it is created through reflection with nonPublic set
        /// to true.
        /// </summary>
        private static readonly IClassMapLocator Locator = (IClassMapLocator)Activator.CreateInstance(
            typeof(NirCommandLocator).Assembly.GetType("BelteTix.NIR.Controller.ContextTargets.NirClassMapLocator"), true);

        public class Sample
        {
            public int[] Ints { get; set; }
            public ulong[] ULongs { get; set; }
            public double Wide { get; set; }
        }

        [Fact]
        public void ArraysAndDoublesOfEverySizeAndScaleAreReadBackAsWritten()
        {
            // 32 bytes: two 4-byte ints at 0, two 8-byte unsigned values at 8 and an 8-byte scaled
            // double at 24.
            var map = new ClassConfiguration<Sample>(32);
            map.FluentlyConfigure(s => s.Ints).AtIndex(0).ToArrayOfLength(2).OfTypeInt(4);
            map.FluentlyConfigure(s => s.ULongs).AtIndex(8).ToArrayOfLength(2).OfTypeUInt(8);
            // The round trip of -1.234 shows the scale of 1000 is applied both when writing and
            // when reading.
            map.FluentlyConfigure(s => s.Wide).AtIndex(24).ToDouble(8).DivideBy(1000);
            // ulong.MaxValue checks that the top bit of an 8-byte unsigned value is not read as a
            // sign.
            var read = map.ObjectFrom(map.ByteStreamFrom(new Sample { Ints = new[] { -7, 70000 }, ULongs = new[] { 1UL, ulong.MaxValue }, Wide = -1.234 }));
            Assert.Equal((-7, 70000, ulong.MaxValue, -1.234), (read.Ints[0], read.Ints[1], read.ULongs[1], read.Wide));

            var alarmMap = Locator.GetMappingOfType<AlarmEvent>();
            // The AlarmEvent map from the locator must also round-trip its Value of 100.
            Assert.Equal(100.0, alarmMap.ObjectFrom(alarmMap.ByteStreamFrom(new AlarmEvent { Value = 100 })).Value);
        }

        [Fact]
        public void ArraysFromAStartIndexLeaveTheSlotsBeforeItEmpty()
        {
            var map = new ClassConfiguration<AlarmEventsCollection>(13) { ClassMapLocator = Locator };
            // StartingIndex(1) reads from offset 0 into element 1, so the 13 bytes fill one event
            // and element 0 stays null.
            map.FluentlyConfigure(c => c.AlarmEvents).AtIndex(0).ToArrayOfLength(2).OfArrayType<AlarmEvent>().StartingIndex(1);
            var events = map.ObjectFrom(new byte[] { 5, 0, 124, 3, 15, 10, 30, 0, 100, 0, 0, 0, 1 }).AlarmEvents;
            Assert.Null(events[0]);
            Assert.Equal(5, events[1].DeviceId);

            var ints = new ClassConfiguration<Sample>(4);
            ints.FluentlyConfigure(s => s.Ints).AtIndex(0).ToArrayOfLength(2).OfTypeInt(4).StartingIndex(1);
            // With 4 bytes only element 1 is stored, so element 0 comes back as the int default 0.
            Assert.Equal(new[] { 0, 7 }, ints.ObjectFrom(ints.ByteStreamFrom(new Sample { Ints = new[] { 0, 7 } })).Ints);
        }

        [Fact]
        public void NestedPropertiesAndTwoArgumentsOfOneTypeAreWrittenWhereMapped()
        {
            var map = new ClassConfiguration<TallyData>(4);
            // The map reaches through AlarmCounts to LopCount, and reading creates the nested
            // object, since the read-back access below does not fail.
            map.FluentlyConfigure(t => t.AlarmCounts.LopCount).AtIndex(0).ToInteger(4);
            Assert.Equal(7, map.ObjectFrom(map.ByteStreamFrom(new TallyData { AlarmCounts = new ProcessAlarmCounts { LopCount = 7 } })).AlarmCounts.LopCount);

            // A 41-byte buffer with the two alarm blocks mapped at 1 and 21; two arguments of the
            // same type are written in order, the first to the first mapping.
            var command = new ControllerCommandGeneric<SpcDataActual>(0x60, 41, 41, Locator);
            command.AddMapping(s => s.AlarmCountsM1, 1);
            command.AddMapping(s => s.AlarmCountsM2, 21);
            command.ComposeCommandBuffer(new ProcessAlarmCounts { LopCount = 1 }, new ProcessAlarmCounts { LopCount = 2 });
            var read = command.ComposeObject<SpcDataActual>(command.CommandBuffer);
            Assert.Equal((1, 2), (read.AlarmCountsM1.LopCount, read.AlarmCountsM2.LopCount));
        }

        [Fact]
        public void GainPercentsClampToTheirOwnEndAndEqualCellsGiveNoCalibration()
        {
            var reading = new SensorReading { CellAtPe1 = 5, CellAtPe2 = 5, CellAtPe3 = 9, CellAtPe4 = 9, CellAtPe5 = 300 };
            // Out-of-range percents clamp to their own end: 150 gives 0 and -10 gives 128.
            Assert.Equal((0, 128), (reading.CalcGainFromPercent(150), reading.CalcGainFromPercent(-10)));
            // Equal cell pairs, 5 and 5 then 9 and 9, yield no calibration, so both Cal values are
            // 0.
            Assert.Equal((0, 0), (reading.Cal1, reading.Cal2));
        }
    }
}
