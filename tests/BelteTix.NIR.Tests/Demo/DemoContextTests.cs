/*
 * Tests the demo controller context on a workbook file in a temporary folder. Each test first
 * writes objects into the workbook with ExcelData, then builds a context the way the App builds
 * it. The tests check what the context reads, what its writes leave for a second context, and how
 * it handles runs, alarms, live readings and counters. Every test instance gets its own folder,
 * which Dispose removes with its contents, so tests never share a workbook. Writes made through
 * one context are checked through a fresh one on the same path.
 */
using System;
using System.IO;
using System.Linq;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Audit;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.DemoController;
using Xunit;

namespace BelteTix.NIR.Tests.Demo
{
    /// <summary>The demo context as the App builds it (audit proxy around NirDemoContext) on a workbook in a temp folder.</summary>
    public class DemoContextTests : IDisposable
    {
        /// <summary>
        /// A random folder name under the temp path; the constructor creates it and Dispose deletes
        /// it recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _path;
        /// <summary>
        /// Counts calls of the alarm callback handed to the audit proxy. xUnit builds a new
        /// instance for each test, so the count starts at zero.
        /// </summary>
        private int _alarms;

        public DemoContextTests()
        {
            Directory.CreateDirectory(_folder);
            _path = Path.Combine(_folder, "DemoFile.xlsx");
        }

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Each call builds a new context and wraps it with AuditLoggingFactory.CreateWithTarget,
        /// passing the workbook path as the constructor arguments and the callback that counts
        /// alarms.
        /// </summary>
        private NirDemoContext Demo() =>
            AuditLoggingFactory.CreateWithTarget<NirDemoContext>(new NirDemoContext(_path), new object[] { _path }, () => _alarms++);

        /// <summary>Writes one object to the workbook with ExcelData, resolved first so every child exists.</summary>
        private static void Put<T>(ExcelData data, int index, Action<T> set) where T : class
        {
            var value = data.Resolve<T>(index);
            set(value);
            // Saves at the same index the object was resolved from, so the entry there is
            // overwritten with the changed object.
            data.Save(value, index);
        }

        [Fact]
        public void SettingsReadTheWorkbookAndWritesReachAFreshContext()
        {
            // OptionalLabelSettings index 2 is read back as OptionalLabel3Settings, and product 2
            // is the one the active-product index points to.
            var data = new ExcelData(_path);
            Put<SystemVariables>(data, 0, s => s.ControllerName = "Line 1");
            Put<OptionalLabelSettings>(data, 2, o => o.LabelTitle = "Crew");
            Put<ActiveProductArgs>(data, 0, a => a.ProductIndex = 2);
            Put<ProductData>(data, 2, p => p.ProductLabel = "Flour");

            var demo = Demo();
            var systemVariables = demo.ReadSystemVariables();
            var product = demo.ReadProductAt(demo.GetActiveProduct().ProductIndex);
            Assert.Equal("Line 1", systemVariables.ControllerName);
            Assert.Equal("Crew", demo.OptionalLabel3Settings.LabelTitle);
            Assert.Equal("Flour", product.ProductLabel);

            systemVariables.ControllerName = "Line 2";
            demo.WriteSystemVariables(systemVariables);
            product.HighSetpoint = 12.5;
            demo.UpdateProductAt(2, product);
            demo.SetActiveProduct(new ActiveProductArgs { ProductIndex = 5 });
            // DioStatus, the optional labels, the run indexes and the rotation are written by
            // setting properties; the label settings are read, changed and assigned back as a
            // whole.
            demo.DioStatus = new Opto22States { Dio07 = true };
            var labels = demo.OptionalLabel1Settings;
            labels.Labels[0] = "Day";
            demo.OptionalLabel1Settings = labels;
            // Only RunEndIndex is set, yet the fresh context reports 5 as RunPrimaryCount.
            demo.RunIndexes = new RunIndexes { RunEndIndex = 5 };
            var shifts = demo.ReadAutoShiftData();
            shifts.ShiftLabels[1] = "Night";
            demo.WriteAutoShiftData(shifts);
            demo.AutoShiftCurrentRotation = new AutoShiftCurrentRotation { Week = 2 };

            // A second context on the same path must see every write made through the first.
            var fresh = Demo();
            Assert.Equal("Line 2", fresh.ReadSystemVariables().ControllerName);
            Assert.Equal(12.5, fresh.ReadProductAt(2).HighSetpoint);
            Assert.Equal(5, fresh.GetActiveProduct().ProductIndex);
            Assert.True(fresh.DioStatus.Dio07);
            Assert.Equal("Day", fresh.OptionalLabel1Settings.Labels[0]);
            // The label written at index 2 before the first context existed is still present, so
            // the other writes left it alone.
            Assert.Equal("Crew", fresh.OptionalLabel3Settings.LabelTitle);
            Assert.Equal(5, fresh.RunIndexes.RunPrimaryCount);
            Assert.Equal("Night", fresh.ReadAutoShiftData().ShiftLabels[1]);
            Assert.Equal(2, fresh.AutoShiftCurrentRotation.Week);
        }

        [Fact]
        public void RunHistoryPopsEachRunOnceAndEndsWithNull()
        {
            var data = new ExcelData(_path);
            // An end index of 2 with two valid runs at indexes 0 and 1 gives a primary count of 2.
            Put<RunIndexes>(data, 0, r => r.RunEndIndex = 2);
            Put<ControllerRun>(data, 0, r => { r.IsValid = true; r.ControllerName = "First"; });
            Put<ControllerRun>(data, 1, r => { r.IsValid = true; r.ControllerName = "Second"; });

            var demo = Demo();
            Assert.Equal(2, demo.RunIndexes.RunPrimaryCount);
            // Taking the first run through one context consumes it, so a fresh context then lists
            // only the second.
            Assert.Equal("First", demo.GetNextPrimaryRun().ControllerName);

            var fresh = Demo();
            // Once GetAllPrimaryRuns has taken the remaining run, GetNextPrimaryRun returns null
            // and the count is 0.
            Assert.Equal(new[] { "Second" }, fresh.GetAllPrimaryRuns().Select(r => r.ControllerName));
            Assert.Null(fresh.GetNextPrimaryRun());
            Assert.Equal(0, fresh.RunIndexes.RunPrimaryCount);
        }

        [Fact]
        public void AlarmedSpcReadCallsTheAlarmCallbackAndReadAlarmsTakesTheStoredAlarmOnce()
        {
            var data = new ExcelData(_path);
            // The stored SPC reading has its alarm-active status bit set, and one lamp-failure
            // alarm is stored at index 0.
            Put<SpcDataActual>(data, 0, s => s.HostStatusByte1.AlarmActive = true);
            Put<AlarmEvent>(data, 0, a => { a.AlarmType = AlarmType.LampFailure; a.IsActive = true; });

            var demo = Demo();
            // Reading SPC data that reports an alarm calls the callback given to the audit proxy
            // exactly once.
            Assert.True(demo.GetSpcActualData().HasAlarm);
            Assert.Equal(1, _alarms);
            Assert.Equal(AlarmType.LampFailure, demo.ReadAlarms().AlarmEvents[0].AlarmType);
            // Once read, the alarm is gone: a new context's ReadAlarms reports AlarmType.None at
            // index 0.
            Assert.Equal(AlarmType.None, Demo().ReadAlarms().AlarmEvents[0].AlarmType);
        }

        [Fact]
        public void LiveReadingsComeFromTheWorkbookAndClearsResetWhatTheyReport()
        {
            var data = new ExcelData(_path);
            // Tally index 1 is read as the sample tally and index 0 as the current tally; run info
            // follows the same split.
            Put<TallyData>(data, 0, t => t.MaxScaledValue = 40);
            Put<TallyData>(data, 1, t => t.MaxScaledValue = 50);
            Put<SpcData>(data, 0, s => s.LopValue = 7);
            Put<CurrentRunInfo>(data, 0, r => r.Note1 = "Current");
            Put<CurrentRunInfo>(data, 1, r => r.Note1 = "Sample");
            // Sensor entries are addressed by position; index 3 is what ReadSensorAt(3) and
            // ReadSensorConfigAt(3) return.
            Put<SensorReading>(data, 3, s => s.VersionMajor = 4);
            Put<SensorConfiguration>(data, 3, s => s.SerialNoIrCell = "IR-7");

            var demo = Demo();
            var sample = demo.GetSampleTally();
            Assert.Equal(50, sample.MaxScaledValue);
            // The test never writes the sample histogram, yet it sums to 10 when read.
            Assert.Equal(10, sample.Histogram.Sum());
            Assert.Equal(40, demo.GetCurrentTally().MaxScaledValue);
            Assert.Equal(7, demo.GetSpcData().LopValue);
            Assert.Equal("Sample", demo.GetSampleRunInfo().Note1);
            Assert.Equal("Current", demo.GetCurrentRunInfo().Note1);
            Assert.Equal(4, demo.ReadSensorAt(3).VersionMajor);
            Assert.Equal("IR-7", demo.ReadSensorConfigAt(3).SerialNoIrCell);

            // Reading SPC actual data reports a sent-message count of 5 here; after
            // ClearCommCounters the next read reports 1.
            Assert.Equal(5, demo.GetSpcActualData().CommunicationStats.SentMsgCount);

            demo.ClearSampleTally();
            demo.ClearCommCounters();
            // Clearing acts on the object already returned, so the sample read earlier now sums to
            // 0.
            Assert.Equal(0, sample.Histogram.Sum());
            Assert.Equal(1, demo.GetSpcActualData().CommunicationStats.SentMsgCount);
        }

        [Fact]
        public void EthernetSettingsStartAtTheDefaultAddresses()
        {
            // With nothing written for Ethernet, the context reports the default address and
            // netmask.
            var info = Demo().IpAddressInfo;

            Assert.Equal(("192.168.0.12", "255.255.255.0"), (info.IpAddress?.ToString(), info.NetMask?.ToString()));
        }

        /// <summary>
        /// Types for testing ExcelData directly: a nullable count, a Guid and a Parent of the same
        /// type, with a derived type that adds a Uri.
        /// </summary>
        public class Reading
        {
            public int? Count { get; set; }
            public Guid Id { get; set; }
            public Reading Parent { get; set; }
        }

        public class LiveReading : Reading
        {
            public Uri Source { get; set; }
        }

        [Fact]
        public void SavedValuesResolveThroughTheDeclaredTypeWithNullAndSelfTypedChildren()
        {
            var id = Guid.NewGuid();
            var data = new ExcelData(_path);
            // Index 1 is saved as LiveReading; index 0 is saved through the base type Reading even
            // though the object is a LiveReading.
            data.Save(new LiveReading { Count = 4, Source = new Uri("http://localhost/") }, 1);
            data.Save<Reading>(new LiveReading { Count = 3, Id = id }, 0);

            // A fresh ExcelData on the same path reads back what was saved.
            var fresh = new ExcelData(_path);
            var reading = fresh.Resolve<Reading>(0);
            var live = fresh.Resolve<LiveReading>(1);
            // Resolved as Reading, index 0 keeps its Count and Id.
            Assert.Equal((3, id), (reading.Count, reading.Id));
            Assert.Equal((4, null), (live.Count, live.Source));
        }

        [Fact]
        public void FirmwareUpdateBeforeAnyVersionReadKeepsTheWorkbookMajorVersion()
        {
            // Only the version is written, and the firmware update is called before the context
            // has read any version.
            Put<ControllerVersion>(new ExcelData(_path), 0, v => { v.MajorVersion = 1; v.MinorVersion = 49; });

            var demo = Demo();
            demo.UpdateFirmware(new UpdateFirmwareArgs());

            // The major version stored in the workbook is kept.
            Assert.Equal(1, demo.Version.MajorVersion);
        }
    }
}
