/*
 * Builds a table of byte layouts, one per registered type, each giving where every property sits
 * in a fixed-length byte buffer. For each property it records the byte offset, the width, the bit
 * within a shared byte, the scale divisor or the element count. The constructor runs one private
 * builder per type. Each builder creates a ClassConfiguration with the buffer length, binds
 * properties through FluentlyConfigure chains and passes the result to AddMapping. AddMapping
 * stores it in an ItemByVersionLocator under the type's simple name, together with a controller
 * version range. Callers get a layout back through GetMappingOfType, which sends the type name and
 * a version to that locator. TallyData, SpcData, ProductData, SensorReading and
 * AoCalibrationSettings each register several layouts with adjacent version ranges, while
 * ContainsMapping checks only the name key and ignores version.
 */
using System;
using System.Linq.Expressions;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.ContextTargets
{
    /// <summary>
    /// All state lives in the single ItemByVersionLocator field. The constructor fills it, and any
    /// later public AddMapping call adds to the same table, so layouts registered from outside sit
    /// beside the built-in ones and are looked up the same way.
    /// </summary>
    internal class NirClassMapLocator : IClassMapLocator
    {
        /// <summary>
        /// Keys are Type.Name strings without namespace, and each value pairs a configuration with
        /// a VersionRange. The same key is registered more than once with different ranges, for
        /// example three times for TallyData. FindItem receives the requested version so it can
        /// choose among them.
        /// </summary>
        private readonly ItemByVersionLocator<MappingByVersion> _mappingLocator = new ItemByVersionLocator<MappingByVersion>();

        /// <summary>
        /// Each builder is self-contained: it builds one or more configurations and registers them,
        /// and none reads another's result while registering. The only link between types is
        /// AlarmEventsCollection, whose array elements are AlarmEvent. AlarmEvent is registered on
        /// the line before the collection.
        /// </summary>
        internal NirClassMapLocator()
        {
            HostStatusByte1Mapping();
            HostStatusByte2Mapping();
            CommunicationStatsMapping();
            IpAddressInfoMapping();

            SystemVariablesMapping();
            TallyDataMapping();
            ProcessAlarmCountsDataMapping();
            ProcessMeasuredValuesDataMapping();
            SpcDataMapping();
            SpcActualMapping();
            OptionalLabelSettingsMapping();
            ProductDataMapping();
            AutoShiftDataMapping();
            ActiveProductArgsMapping();
            HistogramBinsIntMapping();
            VersionMapping();
            ControllerDateTimeMapping();
            DateTimeMapping();
            AutoShiftCurrentMapping();

            ControllerRunMapping();
            SensorReadingMappingRevA();
            SensorReadingMappingRevB();
            SensorReadingMappingRevC();
            SensorConfigMappingRevA();
            Opto22StatesMapping();
            RunIndexesMapping();

            UpdateFirmwareArgsMapping();
            CurrentRunInfoMapping();

            AlarmEventDataMapping();
            AlarmEventsCollectionDataMapping();

            LargePayloadMapping();

            SensorGainConfigMapping();
            AoCalibrationSettingsMapping();
        }

        public ClassConfiguration<T> GetMappingOfType<T>()
        {
            // Passes version 0, which falls only inside the first range of each multi-version
            // type. For TallyData that is the 0.0 to 1.44 layout of 436 bytes, not a later one.
            // Version 0 also lies below the only range registered for SensorConfiguration, which
            // is 1.49 to 99.99.
            return GetMappingOfType<T>(0);
        }

        public ClassConfiguration<T> GetMappingOfType<T>(double version)
        {
            // The cast succeeds only when the stored configuration was built for T itself. Because
            // keys are simple names, a different type that shares T's Name but resolves to another
            // entry would throw InvalidCastException here.
            return (ClassConfiguration<T>)GetMappingOfType(typeof(T), version);
        }
        public IClassConfiguration GetMappingOfType(Type type)
        {
            // Same lookup as the two-argument overload with version 0. It returns only the Mapping
            // part of the matched entry and discards its VersionRange.
            return _mappingLocator.FindItem(type.Name, 0).Mapping;
        }

        public IClassConfiguration GetMappingOfType(Type type, double version)
        {
            // Version is a double compared against the Min and Max pairs registered below.
            // Controller version 1.49, for example, selects the third TallyData layout, the second
            // ProductData layout and the third SensorReading layout.
            return _mappingLocator.FindItem(type.Name, version).Mapping;
        }

        public bool ContainsMapping<T>()
        {
            // Delegates to the non-generic overload, so both forms test the same simple-name key.
            return ContainsMapping(typeof(T));
        }

        public bool ContainsMapping(Type type)
        {
            // Tests the key only. It returns true for SensorConfiguration even when the caller's
            // version is below 1.49, the start of that type's only registered range, so a true
            // result does not promise that a versioned lookup will match.
            return _mappingLocator.ContainsKey(type.Name);
        }

        /// <summary>
        /// The defaults 0.0 and 99.99 are the widest range used in this file, and single-layout
        /// types rely on them. Multi-version types pass explicit bounds that step by 0.01 from one
        /// layout to the next, as in 1.44 then 1.45, or 1.48 then 1.49.
        /// </summary>
        public void AddMapping<T>(ClassConfiguration<T> map, double minVersion = 0.0, double maxVersion = 99.99)
        {
            // Every configuration gets a reference back to this locator before it is stored,
            // including configurations built outside this class.
            map.ClassMapLocator = this;
            // The key is typeof(T).Name, matching what the lookups pass as type.Name, so generic
            // and Type-based calls reach the same entry.
            _mappingLocator.RegisterItem(typeof(T).Name, new MappingByVersion
            {
                Mapping = map,
                VersionRange = new VersionRange { Min = minVersion, Max = maxVersion},
            });
        }

        private void HostStatusByte1Mapping()
        {
            // One-byte buffer. Five flags share byte 0, each reading its own bit from 0 to 4. Bits
            // 5 to 7 have no property.
            var map = new ClassConfiguration<HostStatusByte1>(1);
            map.FluentlyConfigure(s => s.SystemChanged).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsOnline).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.AlarmActive).AtIndex(0).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsExtSensorPresent).AtIndex(0).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.IsScanFrameMode).AtIndex(0).ToBoolean().Bit(4);

            AddMapping(map);
        }

        private void HostStatusByte2Mapping()
        {
            // One-byte buffer with four flags in bits 0 to 3 of byte 0. The upper four bits are
            // not mapped.
            var map = new ClassConfiguration<HostStatusByte2>(1);
            map.FluentlyConfigure(s => s.HardwareIoFailure).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IoFileDirectoryFlag).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.SdCardFull).AtIndex(0).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.SdCardFailure).AtIndex(0).ToBoolean().Bit(3);

            AddMapping(map);
        }

        private void CommunicationStatsMapping()
        {
            // Ten bytes: five 2-byte unsigned counters packed back to back at offsets 0, 2, 4, 6
            // and 8, so the last one ends exactly at 10. The counters run Sent, Good, Crc,
            // InvalidLength, Timeout. The same five counters appear in reverse order in the newest
            // TallyData, SpcData and SensorReading layouts, so offsets cannot be copied between
            // them.
            var map = new ClassConfiguration<CommunicationStats>(5 * sizeof(UInt16));
            map.FluentlyConfigure(s => s.SentMsgCount).AtIndex(0).ToUInteger(2);
            map.FluentlyConfigure(s => s.GoodMsgCount).AtIndex(2).ToUInteger(2);
            map.FluentlyConfigure(s => s.CrcMsgCount).AtIndex(4).ToUInteger(2);
            map.FluentlyConfigure(s => s.InvalidMsgLengthCount).AtIndex(6).ToUInteger(2);
            map.FluentlyConfigure(s => s.TimeoutCount).AtIndex(8).ToUInteger(2);

            AddMapping(map);
        }

        private void IpAddressInfoMapping()
        {
            // Thirty-three bytes: a 20-byte host name, then three 4-byte address fields at 20, 24
            // and 29, with the one-byte DHCP flag at 28 between the mask and the gateway.
            // ToIpAddress takes no width, and the spacing of the fields shows 4 bytes each.
            var map = new ClassConfiguration<IpAddressInfo>(21 + 3 * sizeof(Int32));
            map.FluentlyConfigure(s => s.DnsHostName).AtIndex(0).ToString(20);
            map.FluentlyConfigure(s => s.IpAddress).AtIndex(20).ToIpAddress();
            map.FluentlyConfigure(s => s.NetMask).AtIndex(24).ToIpAddress();
            map.FluentlyConfigure(s => s.DhcpEnable).AtIndex(28).ToBoolean();
            map.FluentlyConfigure(s => s.Gateway).AtIndex(29).ToIpAddress();

            AddMapping(map);
        }

        private void SystemVariablesMapping()
        {
            // The buffer is 100 bytes, but the mapped fields end at byte 31, where LocationMax's
            // two bytes from 29 finish. Bytes 2 and 5 lie between mapped fields without a
            // property.
            var map = new ClassConfiguration<SystemVariables>(100);
            map.FluentlyConfigure(p => p.MotorRpm).AtIndex(0).ToUInteger(2);
            map.FluentlyConfigure(p => p.ProductCount).AtIndex(3).ToByte();
            map.FluentlyConfigure(p => p.CurrentProductIndex).AtIndex(4).ToByte();
            // Two flags share byte 6 through bits 0 and 1. This is one of the places where a
            // whole-byte read and bit reads must not be mixed at the same offset.
            map.FluentlyConfigure(p => p.IsExtTrigger).AtIndex(6).ToBoolean().Bit(0);
            map.FluentlyConfigure(p => p.IsScanFrameMode).AtIndex(6).ToBoolean().Bit(1);
            // The name occupies bytes 7 to 26. The next two offsets are written as 7 + 20 and 7 +
            // 22 so they stay tied to the end of the name field.
            map.FluentlyConfigure(p => p.ControllerName).AtIndex(7).ToString(20);
            map.FluentlyConfigure(p => p.LocationMin).AtIndex(7 + 20).ToInteger(2);
            map.FluentlyConfigure(p => p.LocationMax).AtIndex(7 + 22).ToInteger(2);
            AddMapping(map);
        }

        private void TallyDataMapping()
        {
            // Layout for versions up to 1.44: 436 bytes. The histogram is 100 values of 4 bytes
            // starting at 0, and the scalar block starts at 420.
            var map = new ClassConfiguration<TallyData>(420 + 8 + 4 + 4);
            // No divisor is applied, so histogram entries keep their raw 4-byte values as doubles,
            // unlike ProcessMeasuredValues.ScaledData, which divides by 1000.
            map.FluentlyConfigure(p => p.Histogram).AtIndex(0x0).ToArrayOfLength(100).OfTypeDouble(4);
            map.FluentlyConfigure(p => p.LopValue).AtIndex(420).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal1Value).AtIndex(422).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal2Value).AtIndex(424).ToUInteger(2);
            // Two-byte values scaled by 100: a raw 1234 becomes 12.34. LastValue uses four bytes
            // over 1000, and ProductTemp uses two bytes over 10, so a raw 215 becomes 21.5.
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(426).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(428).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.LastValue).AtIndex(430).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(434).ToDouble(2).DivideBy(10);
            // Upper bound 1.44 hands over to the next layout, which starts at 1.45.
            AddMapping(map, 0.0, 1.44);

            // Layout for 1.45 to 1.48: 440 bytes. Cal1Value and Cal2Value grow from 2 to 4 bytes,
            // which pushes every later field 4 bytes further along (426 to 430, 434 to 438).
            map = new ClassConfiguration<TallyData>(420 + 12 + 4 + 4);
            map.FluentlyConfigure(p => p.Histogram).AtIndex(0x0).ToArrayOfLength(100).OfTypeDouble(4);
            map.FluentlyConfigure(p => p.LopValue).AtIndex(420).ToUInteger(2);
            // The widened calibration values now occupy 422 to 425 and 426 to 429.
            map.FluentlyConfigure(p => p.Cal1Value).AtIndex(422).ToUInteger(4);
            map.FluentlyConfigure(p => p.Cal2Value).AtIndex(426).ToUInteger(4);
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(430).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(432).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.LastValue).AtIndex(434).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(438).ToDouble(2).DivideBy(10);
            AddMapping(map, 1.45, 1.48);

            // Layout from 1.49 on: 458 bytes. MinScaledValue and MaxScaledValue move from 430 and
            // 432 to the end, at 450 and 454, and become 4-byte values over 1000. Bytes 430 to 433
            // are left without a property, and the five message counters fill 440 to 449.
            map = new ClassConfiguration<TallyData>(420 + 12 + 4 + 4 + 10 + 8);
            map.FluentlyConfigure(p => p.Histogram).AtIndex(0x0).ToArrayOfLength(100).OfTypeDouble(4);
            map.FluentlyConfigure(p => p.LopValue).AtIndex(420).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal1Value).AtIndex(422).ToUInteger(4);
            map.FluentlyConfigure(p => p.Cal2Value).AtIndex(426).ToUInteger(4);
            // LastValue and ProductTemp keep their 1.45 to 1.48 offsets, so only the tail differs
            // from that layout.
            map.FluentlyConfigure(p => p.LastValue).AtIndex(434).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(438).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(p => p.TimeoutCount).AtIndex(440).ToUInteger(2);
            map.FluentlyConfigure(p => p.InvalidMsgLengthCount).AtIndex(442).ToUInteger(2);
            map.FluentlyConfigure(p => p.CrcMsgCount).AtIndex(444).ToUInteger(2);
            map.FluentlyConfigure(p => p.GoodMsgCount).AtIndex(446).ToUInteger(2);
            map.FluentlyConfigure(p => p.SentMsgCount).AtIndex(448).ToUInteger(2);
            // Four bytes divided by 1000: a raw 12345 gives 12.345, where the older layouts gave
            // hundredths from two bytes.
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(450).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(454).ToDouble(4).DivideBy(1000);
            // Only the lower bound is given, so this layout covers 1.49 up to the default 99.99.
            AddMapping(map, 1.49);
        }


        private void AlarmEventsCollectionDataMapping()
        {
            // 650 bytes, which is 50 entries times the 13-byte AlarmEvent layout registered just
            // before. The element count here and that per-element size must stay in step.
            var map = new ClassConfiguration<AlarmEventsCollection>(13 * 50);
            // The element type is named but no element width is given here. The 13-byte size comes
            // from AlarmEvent's own registration.
            map.FluentlyConfigure(p => p.AlarmEvents).AtIndex(0x0).ToArrayOfLength(50).OfArrayType<AlarmEvent>();
            AddMapping(map);
        }

        private void AlarmEventDataMapping()
        {
            // Thirteen bytes per event. Byte 0 is the device, byte 1 the enum, 2 to 7 a 6-byte
            // timestamp, 8 to 11 a float-sized value and byte 12 a flag bit.
            var map = new ClassConfiguration<AlarmEvent>(13);
            map.FluentlyConfigure(p => p.DeviceId).AtIndex(0x0).ToByte();
            // ToEnum takes no width, and the timestamp starts at the next byte, so the enum
            // occupies a single byte.
            map.FluentlyConfigure(p => p.AlarmType).AtIndex(0x1).ToEnum();
            map.FluentlyConfigure(p => p.Timestamp).AtIndex(0x2).ToDateTime(6);
            // Width comes from sizeof(float), which is 4. No divisor follows, so the raw value is
            // kept, unlike the scaled readings elsewhere.
            map.FluentlyConfigure(p => p.Value).AtIndex(0x8).ToDouble(sizeof(float));
            // Only bit 0 of the last byte is read, and the other seven bits of byte 12 are
            // ignored.
            map.FluentlyConfigure(p => p.IsActive).AtIndex(0xC).ToBoolean().Bit(0);
            AddMapping(map);
        }

        private void CurrentRunInfoMapping()
        {
            // 137 bytes: a 5-byte start date, six 12-byte label strings, then two 30-byte notes.
            // Each offset is the previous one plus that field's width: 5, 17, 29, 41, 53, 65, 77,
            // 107.
            var map = new ClassConfiguration<CurrentRunInfo>(5 + 12 + 12 + 12 + 12 + 12 + 12 + 30 + 30);
            map.FluentlyConfigure(p => p.StartDate).AtIndex(0x0).ToDateTime(5);
            map.FluentlyConfigure(p => p.OptLabel1Title).AtIndex(5).ToString(12);
            map.FluentlyConfigure(p => p.OptLabel1).AtIndex(17).ToString(12);
            map.FluentlyConfigure(p => p.OptLabel2Title).AtIndex(29).ToString(12);
            map.FluentlyConfigure(p => p.OptLabel2).AtIndex(41).ToString(12);
            map.FluentlyConfigure(p => p.OptLabel3Title).AtIndex(53).ToString(12);
            map.FluentlyConfigure(p => p.OptLabel3).AtIndex(65).ToString(12);
            map.FluentlyConfigure(p => p.Note1).AtIndex(77).ToString(30);
            map.FluentlyConfigure(p => p.Note2).AtIndex(107).ToString(30);

            AddMapping(map);
        }

        private void SpcDataMapping()
        {
            // Layout up to 1.44: 136 bytes. The byte array covers 0 to 99, and the scalar block
            // starts at 120, mirroring TallyData's first layout but 300 bytes earlier.
            var map = new ClassConfiguration<SpcData>(120 + 16);
            // Points are single bytes with no scaling, 100 of them.
            map.FluentlyConfigure(p => p.SpcDataPts).AtIndex(0x0).ToArrayOfLength(100).OfTypeByte();
            map.FluentlyConfigure(p => p.LopValue).AtIndex(120).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal1Value).AtIndex(122).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal2Value).AtIndex(124).ToUInteger(2);
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(126).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(128).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.LastValue).AtIndex(130).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(134).ToDouble(2).DivideBy(10);
            // Ends at 1.44, in step with TallyData's first layout.
            AddMapping(map, 0.0, 1.44);

            // Layout for 1.45 to 1.48: 140 bytes. The calibration values widen to 4 bytes,
            // shifting the later fields by 4 as in TallyData.
            map = new ClassConfiguration<SpcData>(120 + 2 + 4 + 4 + 2 + 2 + 4 + 2);
            map.FluentlyConfigure(p => p.SpcDataPts).AtIndex(0x0).ToArrayOfLength(100).OfTypeByte();
            map.FluentlyConfigure(p => p.LopValue).AtIndex(120).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal1Value).AtIndex(122).ToUInteger(4);
            map.FluentlyConfigure(p => p.Cal2Value).AtIndex(126).ToUInteger(4);
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(130).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(132).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.LastValue).AtIndex(134).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(138).ToDouble(2).DivideBy(10);
            AddMapping(map, 1.45, 1.48);

            // Layout from 1.49: 150 bytes. It differs from the previous one only by the five
            // 2-byte message counters at 140 to 149. Unlike TallyData, MinScaledValue and
            // MaxScaledValue stay as 2-byte hundredths at 130 and 132.
            map = new ClassConfiguration<SpcData>(120 + 2 + 4 + 4 + 2 + 2 + 4 + 2 + 10);
            map.FluentlyConfigure(p => p.SpcDataPts).AtIndex(0x0).ToArrayOfLength(100).OfTypeByte();
            map.FluentlyConfigure(p => p.LopValue).AtIndex(120).ToUInteger(2);
            map.FluentlyConfigure(p => p.Cal1Value).AtIndex(122).ToUInteger(4);
            map.FluentlyConfigure(p => p.Cal2Value).AtIndex(126).ToUInteger(4);
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(130).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(132).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(p => p.LastValue).AtIndex(134).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(138).ToDouble(2).DivideBy(10);
            // The counters run Timeout, InvalidLength, Crc, Good, Sent, the reverse of the
            // CommunicationStats layout.
            map.FluentlyConfigure(p => p.TimeoutCount).AtIndex(140).ToUInteger(2);
            map.FluentlyConfigure(p => p.InvalidMsgLengthCount).AtIndex(142).ToUInteger(2);
            map.FluentlyConfigure(p => p.CrcMsgCount).AtIndex(144).ToUInteger(2);
            map.FluentlyConfigure(p => p.GoodMsgCount).AtIndex(146).ToUInteger(2);
            map.FluentlyConfigure(p => p.SentMsgCount).AtIndex(148).ToUInteger(2);
            // No upper bound is passed, so the default 99.99 applies.
            AddMapping(map, 1.49);
        }

        private void SpcActualMapping()
        {
            // The length is derived from SampleCount: two bytes per sample plus two for the
            // temperature. With SampleCount = 100 that gives 202.
            var map = new ClassConfiguration<SpcDataActual>(SpcDataActual.SampleCount * sizeof(Int16) + sizeof(Int16));
            // Each sample is a 2-byte integer read without scaling.
            map.FluentlyConfigure(p => p.LocationData).AtIndex(0).ToArrayOfLength(SpcDataActual.SampleCount).OfTypeInt(2);
            // The fixed offset 200 equals SampleCount × 2 only while SampleCount is 100. If that
            // constant changes, this offset and the array end no longer meet.
            map.FluentlyConfigure(p => p.ProductTemp).AtIndex(200).ToDouble(2).DivideBy(10);
            AddMapping(map);
        }

        private void ProcessAlarmCountsDataMapping()
        {
            // Twenty bytes: five 4-byte integer counts at hex offsets 0x0, 0x4, 0x8, 0xC and 0x10.
            var map = new ClassConfiguration<ProcessAlarmCounts>(5 * sizeof(Int32));
            map.FluentlyConfigure(p => p.LopCount).AtIndex(0x0).ToInteger(4);
            map.FluentlyConfigure(p => p.HighHighCount).AtIndex(0x4).ToInteger(4);
            map.FluentlyConfigure(p => p.HighCount).AtIndex(0x8).ToInteger(4);
            map.FluentlyConfigure(p => p.LowCount).AtIndex(0xC).ToInteger(4);
            map.FluentlyConfigure(p => p.LowLowCount).AtIndex(0x10).ToInteger(4);
            AddMapping(map);
        }

        private void ProcessMeasuredValuesDataMapping()
        {
            // 418 bytes: four 4-byte values (16 bytes), a 2-byte LOP value at 16, then 100 floats
            // from 0x12 (18) to 417.
            var map = new ClassConfiguration<ProcessMeasuredValues>(4 + 4 + 4 + 4 + 2 + 100 * sizeof(float));
            map.FluentlyConfigure(p => p.MinScaledValue).AtIndex(0x0).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.MaxScaledValue).AtIndex(0x4).ToDouble(4).DivideBy(1000);
            // The raw reading is kept as an unsigned integer with no divisor. LastScaledValue at
            // 0xC holds the same reading scaled by 1000.
            map.FluentlyConfigure(p => p.LastRawValue).AtIndex(0x8).ToUInteger(4);
            map.FluentlyConfigure(p => p.LastScaledValue).AtIndex(0xC).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(p => p.LastLopValue).AtIndex(0x10).ToUInteger(2);
            // Each of the 100 array elements is read as 4 bytes and divided by 1000, so a raw 2500
            // becomes 2.5.
            map.FluentlyConfigure(p => p.ScaledData).AtIndex(0x12).ToArrayOfLength(100).OfTypeDouble(4).DivideBy(1000);
            AddMapping(map);
        }

        private void SensorGainConfigMapping()
        {
            // A single byte read as-is. ProductData reads the same property name from byte 152 of
            // its larger layout.
            var map = new ClassConfiguration<SensorGainConfig>(1);
            map.FluentlyConfigure(s => s.SensorGainRaw).AtIndex(0).ToByte();
            AddMapping(map);
        }

        /// <summary>
        /// Five bytes, one each for year to minute. The year byte is mapped with a 2000 offset, as
        /// the controller's replies are read, unlike ControllerDateTime, which keeps the raw year byte.
        /// </summary>
        private void DateTimeMapping()
        {
            // The type is keyed as "DateTime", separately from ControllerDateTime, so each name
            // resolves to its own five-byte layout.
            var map = new ClassConfiguration<DateTime>(5);
            map.FluentlyConfigure(s => s.Year).AtIndex(0).ToByte().Subtract(2000);
            map.FluentlyConfigure(s => s.Month).AtIndex(1).ToByte();
            map.FluentlyConfigure(s => s.Day).AtIndex(2).ToByte();
            map.FluentlyConfigure(s => s.Hour).AtIndex(3).ToByte();
            map.FluentlyConfigure(s => s.Minute).AtIndex(4).ToByte();
            AddMapping(map);
        }

        private void ControllerDateTimeMapping()
        {
            // Same five single-byte fields at offsets 0 to 4 as the DateTime layout, with every
            // byte read unchanged and no offset on the year.
            var map = new ClassConfiguration<ControllerDateTime>(5);
            map.FluentlyConfigure(s => s.Year).AtIndex(0).ToByte();
            map.FluentlyConfigure(s => s.Month).AtIndex(1).ToByte();
            map.FluentlyConfigure(s => s.Day).AtIndex(2).ToByte();
            map.FluentlyConfigure(s => s.Hour).AtIndex(3).ToByte();
            map.FluentlyConfigure(s => s.Minute).AtIndex(4).ToByte();
            AddMapping(map);
        }

        private void AutoShiftCurrentMapping()
        {
            // Two bytes: week at 0 and rotation at 1, both unscaled.
            var map = new ClassConfiguration<AutoShiftCurrentRotation>(2);
            map.FluentlyConfigure(ac => ac.Week).AtIndex(0).ToByte();
            map.FluentlyConfigure(ac => ac.Rotation).AtIndex(1).ToByte();
            AddMapping(map);
        }
        private void OptionalLabelSettingsMapping()
        {
            // 373 bytes: an enable flag in bit 0 of byte 0, a 12-byte title at 1 to 12, then 30
            // strings of 12 bytes each from 13 to 372.
            var map = new ClassConfiguration<OptionalLabelSettings>(1+12+12*30);
            map.FluentlyConfigure(s => s.IsEnabled).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.LabelTitle).AtIndex(1).ToString(12);
            // Each array element is a fixed 12-byte string, so element n starts at 13 + 12 × n;
            // the last, n = 29, starts at 361.
            map.FluentlyConfigure(s => s.Labels).AtIndex(13).ToArrayOfLength(30).OfTypeString(12);

            AddMapping(map);
        }

        private void ProductDataMapping()
        {
            // Layout up to 1.48. The constant parts add up to 82 bytes and the two calibration
            // arrays add 8 × MaxCalibrationLength. With that constant at 10, the total is 162, and
            // CalFilter at 161 is the last byte.
            var map = new ClassConfiguration<ProductData>(30 + 2 * sizeof(Int16) + 20 + 1 + sizeof(Int16) + 2 + (2 * ProductData.MaxCalibrationLength * 4) + 5 * sizeof(UInt16) + 1 + 2 + 1 + 2 + 3 * sizeof(UInt16) + 1);
            map.FluentlyConfigure(s => s.ProductLabel).AtIndex(0).ToString(30);
            // Two-byte hundredths in this layout: a raw 1500 gives 15.00. From 1.49 the same
            // properties move to the end as 4-byte thousandths.
            map.FluentlyConfigure(s => s.MinScaledValue).AtIndex(30).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.MaxScaledValue).AtIndex(32).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.UnitOfMeasureLabel).AtIndex(34).ToString(20);
            // A single byte scaled by 10, so a raw 35 gives 3.5.
            map.FluentlyConfigure(s => s.RunningAvgTimespan).AtIndex(54).ToDouble(1).DivideBy(10);
            map.FluentlyConfigure(s => s.DeltaForDirtyReading).AtIndex(55).ToDouble(2).DivideBy(100);
            // Seven enable flags share byte 57 through bits 0 to 6, and bit 7 is not mapped. Byte
            // 58 sits between these flags and SensorValues at 59 without a property.
            map.FluentlyConfigure(s => s.EnableLowLowAlarm).AtIndex(57).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.EnableLowAlarm).AtIndex(57).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.EnableHighAlarm).AtIndex(57).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.EnableHighHighAlarm).AtIndex(57).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.EnableLopAlarm).AtIndex(57).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.EnableDirtyLensAlarm).AtIndex(57).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.EnableOptoPort).AtIndex(57).ToBoolean().Bit(6);
            // Holds MaxCalibrationLength values of 4 bytes each, divided by 1000, starting at 59.
            map.FluentlyConfigure(s => s.SensorValues).AtIndex(59).ToArrayOfLength(ProductData.MaxCalibrationLength).OfTypeDouble(4).DivideBy(1000);
            // The fixed offset 99 is 40 bytes past 59, which equals MaxCalibrationLength × 4 only
            // when that constant is 10. Every offset from here to 161 is hard-coded, so changing
            // the constant means moving them all by hand.
            map.FluentlyConfigure(s => s.EngScaleValue).AtIndex(99).ToArrayOfLength(ProductData.MaxCalibrationLength).OfTypeDouble(4).DivideBy(1000);
            map.FluentlyConfigure(s => s.SampleRate).AtIndex(139).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.LowLowSetpoint).AtIndex(141).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.LowSetpoint).AtIndex(143).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.HighSetpoint).AtIndex(145).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.HighHighSetpoint).AtIndex(147).ToDouble(2).DivideBy(100);
            // A single byte, since LopLowSetpoint starts at 150.
            map.FluentlyConfigure(s => s.SensorMode).AtIndex(149).ToEnum();
            map.FluentlyConfigure(s => s.LopLowSetpoint).AtIndex(150).ToUInteger(2);
            // A one-byte gain value sits between the two 2-byte LOP setpoints, which is why
            // LopHighSetpoint starts at 153.
            map.FluentlyConfigure(s => s.SensorGainRaw).AtIndex(152).ToByte();
            map.FluentlyConfigure(s => s.LopHighSetpoint).AtIndex(153).ToUInteger(2);
            // The three timing values are 2-byte tenths: a raw 125 gives 12.5.
            map.FluentlyConfigure(s => s.CollectTime).AtIndex(155).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.MeasureTime).AtIndex(157).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.BlowTime).AtIndex(159).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CalFilter).AtIndex(161).ToByte();
            // Covers versions 0.0 to 1.48. Unlike TallyData and SpcData, ProductData has no
            // separate 1.45 to 1.48 layout.
            AddMapping(map, 0.0, 1.48);

            // Layout from 1.49: the same formula plus two 4-byte integers, so 170 bytes when
            // MaxCalibrationLength is 10. The bytes from 30 to 33 that held the older 2-byte min
            // and max have no property here.
            map = new ClassConfiguration<ProductData>(30 + 2 * sizeof(Int16) + 20 + 1 + sizeof(Int16) + 2 + (2 * ProductData.MaxCalibrationLength * 4) + 5 * sizeof(UInt16) + 1 + 2 + 1 + 2 + 3 * sizeof(UInt16) + 1 + 2 * sizeof(Int32));
            map.FluentlyConfigure(s => s.ProductLabel).AtIndex(0).ToString(30);
            // The unit label keeps offset 34 even though the fields before it are no longer
            // mapped.
            map.FluentlyConfigure(s => s.UnitOfMeasureLabel).AtIndex(34).ToString(20);
            map.FluentlyConfigure(s => s.RunningAvgTimespan).AtIndex(54).ToDouble(1).DivideBy(10);
            map.FluentlyConfigure(s => s.DeltaForDirtyReading).AtIndex(55).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.EnableLowLowAlarm).AtIndex(57).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.EnableLowAlarm).AtIndex(57).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.EnableHighAlarm).AtIndex(57).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.EnableHighHighAlarm).AtIndex(57).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.EnableLopAlarm).AtIndex(57).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.EnableDirtyLensAlarm).AtIndex(57).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.EnableOptoPort).AtIndex(57).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.SensorValues).AtIndex(59).ToArrayOfLength(ProductData.MaxCalibrationLength).OfTypeDouble(4).DivideBy(1000);
            map.FluentlyConfigure(s => s.EngScaleValue).AtIndex(99).ToArrayOfLength(ProductData.MaxCalibrationLength).OfTypeDouble(4).DivideBy(1000);
            map.FluentlyConfigure(s => s.SampleRate).AtIndex(139).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.LowLowSetpoint).AtIndex(141).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.LowSetpoint).AtIndex(143).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.HighSetpoint).AtIndex(145).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.HighHighSetpoint).AtIndex(147).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.SensorMode).AtIndex(149).ToEnum();
            map.FluentlyConfigure(s => s.LopLowSetpoint).AtIndex(150).ToUInteger(2);
            map.FluentlyConfigure(s => s.SensorGainRaw).AtIndex(152).ToByte();
            map.FluentlyConfigure(s => s.LopHighSetpoint).AtIndex(153).ToUInteger(2);
            map.FluentlyConfigure(s => s.CollectTime).AtIndex(155).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.MeasureTime).AtIndex(157).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.BlowTime).AtIndex(159).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CalFilter).AtIndex(161).ToByte();
            // Min and max are now 4-byte values over 1000, appended after CalFilter at 162 and 166
            // and ending at 170.
            map.FluentlyConfigure(s => s.MinScaledValue).AtIndex(162).ToDouble(4).DivideBy(1000);
            map.FluentlyConfigure(s => s.MaxScaledValue).AtIndex(166).ToDouble(4).DivideBy(1000);
            // Only the lower bound is given, so this layout runs to the default 99.99.
            AddMapping(map, 1.49);
        }

        private void ControllerRunMapping()
        {
            // 805 bytes, ending with the 20-byte controller name at 785 to 804. Between the mapped
            // blocks lie bytes 1 to 219, 641 to 652, 665 to 676 and 689 to 700, which have no
            // property.
            var map = new ClassConfiguration<ControllerRun>(805);
            // IsValid reads the whole byte 0, while IsActualData below reads only bit 0 of byte
            // 220.
            map.FluentlyConfigure(s => s.IsValid).AtIndex(0).ToBoolean();
            map.FluentlyConfigure(s => s.IsActualData).AtIndex(220).ToBoolean().Bit(0);
            // 100 raw 4-byte values from 221 up to 620, with no divisor.
            map.FluentlyConfigure(s => s.McBins).AtIndex(221).ToArrayOfLength(100).OfTypeDouble(4);
            // Five 4-byte counts fill 621 to 640 in the same order as ProcessAlarmCounts, 20 bytes
            // lower-level offset apart from their LOP start.
            map.FluentlyConfigure(s => s.LopCount)
                .AtIndex(621).ToInteger(4);
            map.FluentlyConfigure(s => s.HighHighCount)
                .AtIndex(625).ToInteger(4);
            map.FluentlyConfigure(s => s.HighCount)
                .AtIndex(629).ToInteger(4);
            map.FluentlyConfigure(s => s.LowCount)
                .AtIndex(633).ToInteger(4);
            map.FluentlyConfigure(s => s.LowLowCount)
                .AtIndex(637).ToInteger(4);
            // The three labels start 24 bytes apart (653, 677, 701), but each reads only 12 bytes.
            // The width is written as 2 × 6, which evaluates to 12.
            map.FluentlyConfigure(s => s.OptLabel1)
                .AtIndex(653).ToString(2 * 6);
            map.FluentlyConfigure(s => s.OptLabel2)
                .AtIndex(677).ToString(2 * 6);
            map.FluentlyConfigure(s => s.OptLabel3)
                .AtIndex(701).ToString(2 * 6);
            // The notes follow directly after OptLabel3: 713 + 30 = 743, and 743 + 30 = 773.
            map.FluentlyConfigure(s => s.Note1)
                .AtIndex(713).ToString(30);
            map.FluentlyConfigure(s => s.Note2)
                .AtIndex(743).ToString(30);
            // Two 5-byte dates back to back: 773 to 777 and 778 to 782.
            map.FluentlyConfigure(s => s.DateStart)
                .AtIndex(773).ToDateTime(5);
            map.FluentlyConfigure(s => s.DateEnd)
                .AtIndex(778).ToDateTime(5);
            // A 2-byte unsigned id at 783, leaving 785 to 804 for the 20-byte name that closes the
            // buffer.
            map.FluentlyConfigure(s => s.ReportId)
                .AtIndex(783).ToUInteger(2);
            map.FluentlyConfigure(s => s.ControllerName)
                .AtIndex(785).ToString(20);
            AddMapping(map);
        }

        private void SensorReadingMappingRevA()
        {
            // Layout up to 1.20: 278 bytes, which is 78 bytes of header and readings plus 100
            // two-byte samples.
            var map = new ClassConfiguration<SensorReading>(78 + 100 * 2);
            // Byte 0 holds eight status flags in bits 0 to 7, and byte 1 holds eight more.
            map.FluentlyConfigure(s => s.IsPhotoeyeErr).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsBrownout).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsPcbHighTemperature).AtIndex(0).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsDetectorCellHighTemperature).AtIndex(0).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.IsDetectorCellErr).AtIndex(0).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.IsDetectorCellCoolerErr).AtIndex(0).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.IsMotorControllerFlag).AtIndex(0).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.IsMotorErr).AtIndex(0).ToBoolean().Bit(7);
            map.FluentlyConfigure(s => s.IsGainErr).AtIndex(1).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsHumidityHwErr).AtIndex(1).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsInputGainErr).AtIndex(1).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsPcbTempHwErr).AtIndex(1).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.SignalClippedErr).AtIndex(1).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.IsHighHumidity).AtIndex(1).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.IsExternalSensorErr).AtIndex(1).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.IsExternalSensorNotPresent).AtIndex(1).ToBoolean().Bit(7);
            map.FluentlyConfigure(s => s.Is24VdcErr).AtIndex(2).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.Is5VdcErr).AtIndex(2).ToBoolean().Bit(1);
            // In this layout byte 2 maps only bits 0, 1 and 4. Revision B adds bit 3 for
            // IsLampFailure.
            map.FluentlyConfigure(s => s.IsEepromErr).AtIndex(2).ToBoolean().Bit(4);
            // A 6-byte clock at 3 to 8, then the 4-byte power-up count at 9, written as 3 + 6 to
            // tie it to the clock's end.
            map.FluentlyConfigure(s => s.ControllerClock).AtIndex(3).ToDateTime(6);
            map.FluentlyConfigure(s => s.PowerUpSeconds).AtIndex(3 + 6).ToInteger(4);
            map.FluentlyConfigure(s => s.VersionMajor).AtIndex(13).ToByte();
            map.FluentlyConfigure(s => s.VersionMinor).AtIndex(14).ToByte();
            // A 6-byte date at 15 to 20, followed by the gain byte at 21. Byte 22 has no property
            // in this revision; revisions B and C use it for SequenceNo.
            map.FluentlyConfigure(s => s.CalibrationDate).AtIndex(15).ToDateTime(6);
            map.FluentlyConfigure(s => s.GainRaw).AtIndex(21).ToByte();
            // Three temperatures in 2-byte tenths: a raw 215 gives 21.5.
            map.FluentlyConfigure(s => s.ProductTemp).AtIndex(23).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.DetectorCellTemp).AtIndex(25).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.PcbTemp).AtIndex(27).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.MotorRpm).AtIndex(29).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe1).AtIndex(31).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe2).AtIndex(33).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe3).AtIndex(35).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe4).AtIndex(37).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe5).AtIndex(39).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe6).AtIndex(41).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe7).AtIndex(43).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe8).AtIndex(45).ToUInteger(2);
            // Nine 2-byte deltas divided by 1000, from 47 to 64, so a raw 1500 gives 1.5.
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe01).AtIndex(47).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe12).AtIndex(49).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe23).AtIndex(51).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe34).AtIndex(53).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe45).AtIndex(55).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe56).AtIndex(57).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe67).AtIndex(59).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe78).AtIndex(61).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe80).AtIndex(63).ToDouble(2).DivideBy(1000);
            // Read as a 2-byte integer with no scaling, unlike the deltas before it.
            map.FluentlyConfigure(s => s.SampleTimeDelta).AtIndex(65).ToInteger(2);
            // The supply and cooler readings are 2-byte tenths: a raw 241 gives 24.1.
            map.FluentlyConfigure(s => s.Vdc24).AtIndex(67).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.Vdc5).AtIndex(69).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerSetpoint).AtIndex(71).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerVoltage).AtIndex(73).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerCurrent).AtIndex(75).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.Humidity).AtIndex(77).ToByte();
            // Samples are unsigned 2-byte values from 78 up to 277, and the buffer ends there.
            map.FluentlyConfigure(s => s.SampleStream).AtIndex(78).ToArrayOfLength(100).OfTypeUInt(2);
            // Ends at 1.20, so revision B takes over at 1.21.
            AddMapping(map, 0.00, 1.20);
        }

        private void SensorReadingMappingRevB()
        {
            // Revision B for 1.21 to 1.48: 282 bytes. It is revision A plus the lamp-failure bit,
            // the sequence byte at 22 and a 4-byte runtime meter after the samples.
            var map = new ClassConfiguration<SensorReading>(78 + 100 * 2 + 4);
            map.FluentlyConfigure(s => s.IsPhotoeyeErr).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsBrownout).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsPcbHighTemperature).AtIndex(0).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsDetectorCellHighTemperature).AtIndex(0).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.IsDetectorCellErr).AtIndex(0).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.IsDetectorCellCoolerErr).AtIndex(0).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.IsMotorControllerFlag).AtIndex(0).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.IsMotorErr).AtIndex(0).ToBoolean().Bit(7);
            map.FluentlyConfigure(s => s.IsGainErr).AtIndex(1).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsHumidityHwErr).AtIndex(1).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsInputGainErr).AtIndex(1).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsPcbTempHwErr).AtIndex(1).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.SignalClippedErr).AtIndex(1).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.IsHighHumidity).AtIndex(1).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.IsExternalSensorErr).AtIndex(1).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.IsExternalSensorNotPresent).AtIndex(1).ToBoolean().Bit(7);
            map.FluentlyConfigure(s => s.Is24VdcErr).AtIndex(2).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.Is5VdcErr).AtIndex(2).ToBoolean().Bit(1);
            // Bit 3 of byte 2 is mapped from this revision on.
            map.FluentlyConfigure(s => s.IsLampFailure).AtIndex(2).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.IsEepromErr).AtIndex(2).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.ControllerClock).AtIndex(3).ToDateTime(6);
            map.FluentlyConfigure(s => s.PowerUpSeconds).AtIndex(3 + 6).ToInteger(4);
            map.FluentlyConfigure(s => s.VersionMajor).AtIndex(13).ToByte();
            map.FluentlyConfigure(s => s.VersionMinor).AtIndex(14).ToByte();
            map.FluentlyConfigure(s => s.CalibrationDate).AtIndex(15).ToDateTime(6);
            map.FluentlyConfigure(s => s.GainRaw).AtIndex(21).ToByte();
            // Fills the byte between GainRaw at 21 and ProductTemp at 23, which had no property in
            // revision A.
            map.FluentlyConfigure(s => s.SequenceNo).AtIndex(22).ToByte();
            map.FluentlyConfigure(s => s.ProductTemp).AtIndex(23).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.DetectorCellTemp).AtIndex(25).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.PcbTemp).AtIndex(27).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.MotorRpm).AtIndex(29).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe1).AtIndex(31).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe2).AtIndex(33).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe3).AtIndex(35).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe4).AtIndex(37).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe5).AtIndex(39).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe6).AtIndex(41).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe7).AtIndex(43).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe8).AtIndex(45).ToUInteger(2);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe01).AtIndex(47).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe12).AtIndex(49).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe23).AtIndex(51).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe34).AtIndex(53).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe45).AtIndex(55).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe56).AtIndex(57).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe67).AtIndex(59).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe78).AtIndex(61).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe80).AtIndex(63).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.SampleTimeDelta).AtIndex(65).ToInteger(2);
            map.FluentlyConfigure(s => s.Vdc24).AtIndex(67).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.Vdc5).AtIndex(69).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerSetpoint).AtIndex(71).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerVoltage).AtIndex(73).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerCurrent).AtIndex(75).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.Humidity).AtIndex(77).ToByte();
            map.FluentlyConfigure(s => s.SampleStream).AtIndex(78).ToArrayOfLength(100).OfTypeUInt(2);
            // Sits right after the sample array, which ends at 277, and occupies 278 to 281.
            map.FluentlyConfigure(s => s.RuntimeMinuteMeter).AtIndex(278).ToUInteger(4);
            // Ends at 1.48, matching the end of the second layouts of the other versioned types.
            AddMapping(map, 1.21, 1.48);
        }

        private void SensorReadingMappingRevC()
        {
            // Revision C from 1.49: 300 bytes. It adds two more 4-byte minute meters and five
            // 2-byte message counters after revision B's fields.
            var map = new ClassConfiguration<SensorReading>(78 + 100 * 2 + 4 + 4 + 4 + 5 * 2);
            map.FluentlyConfigure(s => s.IsPhotoeyeErr).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsBrownout).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsPcbHighTemperature).AtIndex(0).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsDetectorCellHighTemperature).AtIndex(0).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.IsDetectorCellErr).AtIndex(0).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.IsDetectorCellCoolerErr).AtIndex(0).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.IsMotorControllerFlag).AtIndex(0).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.IsMotorErr).AtIndex(0).ToBoolean().Bit(7);
            map.FluentlyConfigure(s => s.IsGainErr).AtIndex(1).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsHumidityHwErr).AtIndex(1).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsInputGainErr).AtIndex(1).ToBoolean().Bit(2);
            map.FluentlyConfigure(s => s.IsPcbTempHwErr).AtIndex(1).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.SignalClippedErr).AtIndex(1).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.IsHighHumidity).AtIndex(1).ToBoolean().Bit(5);
            map.FluentlyConfigure(s => s.IsExternalSensorErr).AtIndex(1).ToBoolean().Bit(6);
            map.FluentlyConfigure(s => s.IsExternalSensorNotPresent).AtIndex(1).ToBoolean().Bit(7);
            map.FluentlyConfigure(s => s.Is24VdcErr).AtIndex(2).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.Is5VdcErr).AtIndex(2).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsLampFailure).AtIndex(2).ToBoolean().Bit(3);
            map.FluentlyConfigure(s => s.IsEepromErr).AtIndex(2).ToBoolean().Bit(4);
            map.FluentlyConfigure(s => s.ControllerClock).AtIndex(3).ToDateTime(6);
            map.FluentlyConfigure(s => s.PowerUpSeconds).AtIndex(3 + 6).ToInteger(4);
            map.FluentlyConfigure(s => s.VersionMajor).AtIndex(13).ToByte();
            map.FluentlyConfigure(s => s.VersionMinor).AtIndex(14).ToByte();
            map.FluentlyConfigure(s => s.CalibrationDate).AtIndex(15).ToDateTime(6);
            map.FluentlyConfigure(s => s.GainRaw).AtIndex(21).ToByte();
            map.FluentlyConfigure(s => s.SequenceNo).AtIndex(22).ToByte();
            map.FluentlyConfigure(s => s.ProductTemp).AtIndex(23).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.DetectorCellTemp).AtIndex(25).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.PcbTemp).AtIndex(27).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.MotorRpm).AtIndex(29).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe1).AtIndex(31).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe2).AtIndex(33).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe3).AtIndex(35).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe4).AtIndex(37).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe5).AtIndex(39).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe6).AtIndex(41).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe7).AtIndex(43).ToUInteger(2);
            map.FluentlyConfigure(s => s.CellAtPe8).AtIndex(45).ToUInteger(2);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe01).AtIndex(47).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe12).AtIndex(49).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe23).AtIndex(51).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe34).AtIndex(53).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe45).AtIndex(55).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe56).AtIndex(57).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe67).AtIndex(59).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe78).AtIndex(61).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.DeltaTimeBetweenPe80).AtIndex(63).ToDouble(2).DivideBy(1000);
            map.FluentlyConfigure(s => s.SampleTimeDelta).AtIndex(65).ToInteger(2);
            map.FluentlyConfigure(s => s.Vdc24).AtIndex(67).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.Vdc5).AtIndex(69).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerSetpoint).AtIndex(71).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerVoltage).AtIndex(73).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.CoolerCurrent).AtIndex(75).ToDouble(2).DivideBy(10);
            map.FluentlyConfigure(s => s.Humidity).AtIndex(77).ToByte();
            map.FluentlyConfigure(s => s.SampleStream).AtIndex(78).ToArrayOfLength(100).OfTypeUInt(2);
            map.FluentlyConfigure(s => s.RuntimeMinuteMeter).AtIndex(278).ToUInteger(4);
            // The lamp and motor meters take 282 to 285 and 286 to 289, directly after the runtime
            // meter.
            map.FluentlyConfigure(s => s.LampMinuteMeter).AtIndex(282).ToUInteger(4);
            map.FluentlyConfigure(s => s.MotorMinuteMeter).AtIndex(286).ToUInteger(4);
            // The counters fill 290 to 299, in the same Timeout-first order as TallyData's and
            // SpcData's 1.49 layouts.
            map.FluentlyConfigure(s => s.TimeoutCount).AtIndex(290).ToUInteger(2);
            map.FluentlyConfigure(s => s.InvalidMsgLengthCount).AtIndex(292).ToUInteger(2);
            map.FluentlyConfigure(s => s.CrcMsgCount).AtIndex(294).ToUInteger(2);
            map.FluentlyConfigure(s => s.GoodMsgCount).AtIndex(296).ToUInteger(2);
            map.FluentlyConfigure(s => s.SentMsgCount).AtIndex(298).ToUInteger(2);
            // The upper bound is written out as 99.99, the same value AddMapping would use by
            // default.
            AddMapping(map, 1.49, 99.99);
        }

        private void SensorConfigMappingRevA()
        {
            // 56 bytes: two version bytes, two 3-byte dates, three build bytes, a 10-byte and an
            // 8-byte serial string, four 2-byte filter positions, a 15-byte model string and two
            // 2-byte temperature limits. The sum of these widths gives the total.
            var map = new ClassConfiguration<SensorConfiguration>(1 * 2 + 3 * 2 + 3 + 10 + 8 + 4 * sizeof(UInt16) + 15 + 2 * sizeof(Int16));
            map.FluentlyConfigure(s => s.VersionMajor).AtIndex(0).ToByte();
            map.FluentlyConfigure(s => s.VersionMinor).AtIndex(1).ToByte();
            // Dates here are 3 bytes wide, against the 5- and 6-byte dates used by other layouts.
            map.FluentlyConfigure(s => s.CalibrationDate).AtIndex(2).ToDateTime(3);
            map.FluentlyConfigure(s => s.ManufactureDate).AtIndex(5).ToDateTime(3);
            map.FluentlyConfigure(s => s.PcbProcessorVersion).AtIndex(8).ToByte();
            map.FluentlyConfigure(s => s.PcbPowerVersion).AtIndex(9).ToByte();
            map.FluentlyConfigure(s => s.MechBuildVersion).AtIndex(10).ToByte();
            map.FluentlyConfigure(s => s.SerialNoIrCell).AtIndex(11).ToString(10);
            map.FluentlyConfigure(s => s.SerialNoSensor).AtIndex(21).ToString(8);
            // Four unsigned 2-byte values at 29, 31, 33 and 35, ending just before the model
            // string at 37.
            map.FluentlyConfigure(s => s.FreqFilterPositionA).AtIndex(29).ToUInteger(2);
            map.FluentlyConfigure(s => s.FreqFilterPositionB).AtIndex(31).ToUInteger(2);
            map.FluentlyConfigure(s => s.FreqFilterPositionC).AtIndex(33).ToUInteger(2);
            map.FluentlyConfigure(s => s.FreqFilterPositionD).AtIndex(35).ToUInteger(2);
            map.FluentlyConfigure(s => s.SerialModelNo).AtIndex(37).ToString(15);
            // Signed 2-byte integers, unscaled, at 52 and 54; the second ends at 56, the buffer
            // length.
            map.FluentlyConfigure(s => s.ExtTempMin).AtIndex(52).ToInteger(2);
            map.FluentlyConfigure(s => s.ExtTempMax).AtIndex(54).ToInteger(2);
            // Registered only for 1.49 to 99.99, so no layout of this type exists here for earlier
            // versions.
            AddMapping(map, 1.49, 99.99);
        }

        private void Opto22StatesMapping()
        {
            // 16 / 8 evaluates to 2 bytes, one bit per channel for 16 channels. Channel n sits in
            // byte n / 8 at bit n % 8: Dio13 is byte 1, bit 5.
            var map = new ClassConfiguration<Opto22States>(16 / 8);
            map.FluentlyConfigure(s=>s.Dio00).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s=>s.Dio01).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s=>s.Dio02).AtIndex(0).ToBoolean().Bit(2);
            map.FluentlyConfigure(s=>s.Dio03).AtIndex(0).ToBoolean().Bit(3);
            map.FluentlyConfigure(s=>s.Dio04).AtIndex(0).ToBoolean().Bit(4);
            map.FluentlyConfigure(s=>s.Dio05).AtIndex(0).ToBoolean().Bit(5);
            map.FluentlyConfigure(s=>s.Dio06).AtIndex(0).ToBoolean().Bit(6);
            map.FluentlyConfigure(s=>s.Dio07).AtIndex(0).ToBoolean().Bit(7);
            // Channels 8 to 15 continue in byte 1, restarting the bit numbering at 0.
            map.FluentlyConfigure(s=>s.Dio08).AtIndex(1).ToBoolean().Bit(0);
            map.FluentlyConfigure(s=>s.Dio09).AtIndex(1).ToBoolean().Bit(1);
            map.FluentlyConfigure(s=>s.Dio10).AtIndex(1).ToBoolean().Bit(2);
            map.FluentlyConfigure(s=>s.Dio11).AtIndex(1).ToBoolean().Bit(3);
            map.FluentlyConfigure(s=>s.Dio12).AtIndex(1).ToBoolean().Bit(4);
            map.FluentlyConfigure(s=>s.Dio13).AtIndex(1).ToBoolean().Bit(5);
            map.FluentlyConfigure(s=>s.Dio14).AtIndex(1).ToBoolean().Bit(6);
            map.FluentlyConfigure(s=>s.Dio15).AtIndex(1).ToBoolean().Bit(7);
            AddMapping(map);
        }

        private void RunIndexesMapping()
        {
            // Six bytes: three signed 2-byte indexes at 0, 2 and 4.
            var map = new ClassConfiguration<RunIndexes>(3 * 2);
            map.FluentlyConfigure(s => s.RunStartPrimaryIndex).AtIndex(0).ToInteger(2);
            map.FluentlyConfigure(s => s.RunStartSecondaryIndex).AtIndex(2).ToInteger(2);
            map.FluentlyConfigure(s => s.RunEndIndex).AtIndex(4).ToInteger(2);
            AddMapping(map);
        }

        private void ActiveProductArgsMapping()
        {
            // 65 bytes: five single-byte indexes at 0 to 4, then two 30-byte notes.
            var map = new ClassConfiguration<ActiveProductArgs>(5 + 2 * 30);
            map.FluentlyConfigure(s => s.ProductIndex).AtIndex(0).ToByte();
            map.FluentlyConfigure(s => s.ShiftIndex).AtIndex(1).ToByte();
            map.FluentlyConfigure(s => s.Option1LabelIndex).AtIndex(2).ToByte();
            map.FluentlyConfigure(s => s.Option2LabelIndex).AtIndex(3).ToByte();
            map.FluentlyConfigure(s => s.Option3LabelIndex).AtIndex(4).ToByte();
            map.FluentlyConfigure(s => s.Note1).AtIndex(5).ToString(30);
            // Written as 5 + 30 so the second note starts at 35, right where the first one ends.
            map.FluentlyConfigure(s => s.Note2).AtIndex(5+30).ToString(30);

            AddMapping(map);
        }

        /// <summary>
        /// 291 bytes. Each per-shift block is 42 bytes: rotation 1 in its first 21 entries (3 shifts
        /// by 7 days), rotation 2 in entries 21 to 41. So each block starts 42 bytes after the
        /// last: 0x03, 0x2D, 0x57, 0x81, and the labels at 0xAB (171).
        /// </summary>
        private void AutoShiftDataMapping()
        {
            // The inline comments name each block, and the sum works out to 3 + 4 × 42 + 120 =
            // 291.
            var map = new ClassConfiguration<AutoShiftData>(3 + // count, index, weeks
                                                       2 * 21 + // shift enables
                                                       2 * 21 + // shift hours
                                                       2 * 21 + // shift mins
                                                       2 * 21 + // shift ids
                                                       10 * 12 // labels
                );
            // The three header bytes come first, so every schedule offset below is shifted by 3.
            map.FluentlyConfigure(p => p.Count).AtIndex(0x0).ToByte();
            map.FluentlyConfigure(p => p.CurrentIndex).AtIndex(0x1).ToByte();
            map.FluentlyConfigure(p => p.WeeksPerRotation).AtIndex(0x2).ToByte();

            // Offset = block start + 21 × (rotation − 1) + 7 × (shift − 1) + (day − 1). For
            // Rotation2Shift1Day1Enabled that gives 0x03 + 21 = 0x18, matching its line.
            map.FluentlyConfigure(p => p.Rotation1Shift1Day1Enabled).AtIndex(0x3).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day2Enabled).AtIndex(0x4).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day3Enabled).AtIndex(0x5).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day4Enabled).AtIndex(0x6).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day5Enabled).AtIndex(0x7).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day6Enabled).AtIndex(0x8).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day7Enabled).AtIndex(0x9).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day1Enabled).AtIndex(0xA).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day2Enabled).AtIndex(0xB).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day3Enabled).AtIndex(0xC).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day4Enabled).AtIndex(0xD).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day5Enabled).AtIndex(0xE).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day6Enabled).AtIndex(0xF).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day7Enabled).AtIndex(0x10).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day1Enabled).AtIndex(0x11).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day2Enabled).AtIndex(0x12).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day3Enabled).AtIndex(0x13).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day4Enabled).AtIndex(0x14).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day5Enabled).AtIndex(0x15).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day6Enabled).AtIndex(0x16).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day7Enabled).AtIndex(0x17).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day1Enabled).AtIndex(0x18).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day2Enabled).AtIndex(0x19).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day3Enabled).AtIndex(0x1A).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day4Enabled).AtIndex(0x1B).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day5Enabled).AtIndex(0x1C).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day6Enabled).AtIndex(0x1D).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day7Enabled).AtIndex(0x1E).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day1Enabled).AtIndex(0x1F).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day2Enabled).AtIndex(0x20).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day3Enabled).AtIndex(0x21).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day4Enabled).AtIndex(0x22).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day5Enabled).AtIndex(0x23).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day6Enabled).AtIndex(0x24).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day7Enabled).AtIndex(0x25).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day1Enabled).AtIndex(0x26).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day2Enabled).AtIndex(0x27).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day3Enabled).AtIndex(0x28).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day4Enabled).AtIndex(0x29).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day5Enabled).AtIndex(0x2A).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day6Enabled).AtIndex(0x2B).ToBoolean();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day7Enabled).AtIndex(0x2C).ToBoolean();
            // The start-hour block repeats the same shift and day order from 0x2D.
            // Rotation1Shift3Day1 is 0x2D + 14 = 0x3B.
            map.FluentlyConfigure(p => p.Rotation1Shift1Day1StartHour).AtIndex(0x2D).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day2StartHour).AtIndex(0x2E).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day3StartHour).AtIndex(0x2F).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day4StartHour).AtIndex(0x30).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day5StartHour).AtIndex(0x31).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day6StartHour).AtIndex(0x32).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day7StartHour).AtIndex(0x33).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day1StartHour).AtIndex(0x34).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day2StartHour).AtIndex(0x35).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day3StartHour).AtIndex(0x36).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day4StartHour).AtIndex(0x37).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day5StartHour).AtIndex(0x38).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day6StartHour).AtIndex(0x39).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day7StartHour).AtIndex(0x3A).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day1StartHour).AtIndex(0x3B).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day2StartHour).AtIndex(0x3C).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day3StartHour).AtIndex(0x3D).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day4StartHour).AtIndex(0x3E).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day5StartHour).AtIndex(0x3F).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day6StartHour).AtIndex(0x40).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day7StartHour).AtIndex(0x41).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day1StartHour).AtIndex(0x42).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day2StartHour).AtIndex(0x43).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day3StartHour).AtIndex(0x44).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day4StartHour).AtIndex(0x45).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day5StartHour).AtIndex(0x46).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day6StartHour).AtIndex(0x47).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day7StartHour).AtIndex(0x48).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day1StartHour).AtIndex(0x49).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day2StartHour).AtIndex(0x4A).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day3StartHour).AtIndex(0x4B).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day4StartHour).AtIndex(0x4C).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day5StartHour).AtIndex(0x4D).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day6StartHour).AtIndex(0x4E).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day7StartHour).AtIndex(0x4F).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day1StartHour).AtIndex(0x50).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day2StartHour).AtIndex(0x51).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day3StartHour).AtIndex(0x52).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day4StartHour).AtIndex(0x53).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day5StartHour).AtIndex(0x54).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day6StartHour).AtIndex(0x55).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day7StartHour).AtIndex(0x56).ToByte();
            // Worked example for the minute block: Rotation2Shift3Day5StartMinute is 0x57 + 21 +
            // 14 + 4 = 0x7E, matching its line.
            map.FluentlyConfigure(p => p.Rotation1Shift1Day1StartMinute).AtIndex(0x57).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day2StartMinute).AtIndex(0x58).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day3StartMinute).AtIndex(0x59).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day4StartMinute).AtIndex(0x5A).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day5StartMinute).AtIndex(0x5B).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day6StartMinute).AtIndex(0x5C).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day7StartMinute).AtIndex(0x5D).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day1StartMinute).AtIndex(0x5E).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day2StartMinute).AtIndex(0x5F).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day3StartMinute).AtIndex(0x60).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day4StartMinute).AtIndex(0x61).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day5StartMinute).AtIndex(0x62).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day6StartMinute).AtIndex(0x63).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day7StartMinute).AtIndex(0x64).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day1StartMinute).AtIndex(0x65).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day2StartMinute).AtIndex(0x66).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day3StartMinute).AtIndex(0x67).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day4StartMinute).AtIndex(0x68).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day5StartMinute).AtIndex(0x69).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day6StartMinute).AtIndex(0x6A).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day7StartMinute).AtIndex(0x6B).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day1StartMinute).AtIndex(0x6C).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day2StartMinute).AtIndex(0x6D).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day3StartMinute).AtIndex(0x6E).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day4StartMinute).AtIndex(0x6F).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day5StartMinute).AtIndex(0x70).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day6StartMinute).AtIndex(0x71).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day7StartMinute).AtIndex(0x72).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day1StartMinute).AtIndex(0x73).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day2StartMinute).AtIndex(0x74).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day3StartMinute).AtIndex(0x75).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day4StartMinute).AtIndex(0x76).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day5StartMinute).AtIndex(0x77).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day6StartMinute).AtIndex(0x78).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day7StartMinute).AtIndex(0x79).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day1StartMinute).AtIndex(0x7A).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day2StartMinute).AtIndex(0x7B).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day3StartMinute).AtIndex(0x7C).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day4StartMinute).AtIndex(0x7D).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day5StartMinute).AtIndex(0x7E).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day6StartMinute).AtIndex(0x7F).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day7StartMinute).AtIndex(0x80).ToByte();
            // The last per-shift block holds one byte per entry from 0x81 to 0xAA, and it ends one
            // byte before the labels start.
            map.FluentlyConfigure(p => p.Rotation1Shift1Day1StartNumber).AtIndex(0x81).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day2StartNumber).AtIndex(0x82).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day3StartNumber).AtIndex(0x83).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day4StartNumber).AtIndex(0x84).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day5StartNumber).AtIndex(0x85).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day6StartNumber).AtIndex(0x86).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift1Day7StartNumber).AtIndex(0x87).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day1StartNumber).AtIndex(0x88).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day2StartNumber).AtIndex(0x89).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day3StartNumber).AtIndex(0x8A).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day4StartNumber).AtIndex(0x8B).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day5StartNumber).AtIndex(0x8C).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day6StartNumber).AtIndex(0x8D).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift2Day7StartNumber).AtIndex(0x8E).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day1StartNumber).AtIndex(0x8F).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day2StartNumber).AtIndex(0x90).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day3StartNumber).AtIndex(0x91).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day4StartNumber).AtIndex(0x92).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day5StartNumber).AtIndex(0x93).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day6StartNumber).AtIndex(0x94).ToByte();
            map.FluentlyConfigure(p => p.Rotation1Shift3Day7StartNumber).AtIndex(0x95).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day1StartNumber).AtIndex(0x96).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day2StartNumber).AtIndex(0x97).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day3StartNumber).AtIndex(0x98).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day4StartNumber).AtIndex(0x99).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day5StartNumber).AtIndex(0x9A).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day6StartNumber).AtIndex(0x9B).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift1Day7StartNumber).AtIndex(0x9C).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day1StartNumber).AtIndex(0x9D).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day2StartNumber).AtIndex(0x9E).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day3StartNumber).AtIndex(0x9F).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day4StartNumber).AtIndex(0xA0).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day5StartNumber).AtIndex(0xA1).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day6StartNumber).AtIndex(0xA2).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift2Day7StartNumber).AtIndex(0xA3).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day1StartNumber).AtIndex(0xA4).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day2StartNumber).AtIndex(0xA5).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day3StartNumber).AtIndex(0xA6).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day4StartNumber).AtIndex(0xA7).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day5StartNumber).AtIndex(0xA8).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day6StartNumber).AtIndex(0xA9).ToByte();
            map.FluentlyConfigure(p => p.Rotation2Shift3Day7StartNumber).AtIndex(0xAA).ToByte();
            // Ten labels of 12 bytes each from 171 to 290, closing the 291-byte buffer.
            map.FluentlyConfigure(p => p.ShiftLabels).AtIndex(0xAB).ToArrayOfLength(10).OfTypeString(12);
            AddMapping(map);

        }

        private void HistogramBinsIntMapping()
        {
            // 400 bytes: 100 signed 4-byte buckets, each bound as its own property rather than as
            // an array.
            var map = new ClassConfiguration<HistogramBinsInt>(sizeof(Int32) * 100);
            // Bucket n starts at n × 4. Bucket99 therefore starts at 396 and ends at 399, the last
            // byte of the buffer.
            map.FluentlyConfigure(x => x.Bucket00).AtIndex((0 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket01).AtIndex((1 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket02).AtIndex((2 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket03).AtIndex((3 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket04).AtIndex((4 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket05).AtIndex((5 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket06).AtIndex((6 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket07).AtIndex((7 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket08).AtIndex((8 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket09).AtIndex((9 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket10).AtIndex((10 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket11).AtIndex((11 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket12).AtIndex((12 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket13).AtIndex((13 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket14).AtIndex((14 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket15).AtIndex((15 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket16).AtIndex((16 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket17).AtIndex((17 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket18).AtIndex((18 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket19).AtIndex((19 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket20).AtIndex((20 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket21).AtIndex((21 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket22).AtIndex((22 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket23).AtIndex((23 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket24).AtIndex((24 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket25).AtIndex((25 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket26).AtIndex((26 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket27).AtIndex((27 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket28).AtIndex((28 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket29).AtIndex((29 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket30).AtIndex((30 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket31).AtIndex((31 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket32).AtIndex((32 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket33).AtIndex((33 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket34).AtIndex((34 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket35).AtIndex((35 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket36).AtIndex((36 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket37).AtIndex((37 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket38).AtIndex((38 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket39).AtIndex((39 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket40).AtIndex((40 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket41).AtIndex((41 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket42).AtIndex((42 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket43).AtIndex((43 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket44).AtIndex((44 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket45).AtIndex((45 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket46).AtIndex((46 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket47).AtIndex((47 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket48).AtIndex((48 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket49).AtIndex((49 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket50).AtIndex((50 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket51).AtIndex((51 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket52).AtIndex((52 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket53).AtIndex((53 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket54).AtIndex((54 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket55).AtIndex((55 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket56).AtIndex((56 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket57).AtIndex((57 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket58).AtIndex((58 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket59).AtIndex((59 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket60).AtIndex((60 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket61).AtIndex((61 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket62).AtIndex((62 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket63).AtIndex((63 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket64).AtIndex((64 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket65).AtIndex((65 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket66).AtIndex((66 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket67).AtIndex((67 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket68).AtIndex((68 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket69).AtIndex((69 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket70).AtIndex((70 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket71).AtIndex((71 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket72).AtIndex((72 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket73).AtIndex((73 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket74).AtIndex((74 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket75).AtIndex((75 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket76).AtIndex((76 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket77).AtIndex((77 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket78).AtIndex((78 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket79).AtIndex((79 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket80).AtIndex((80 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket81).AtIndex((81 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket82).AtIndex((82 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket83).AtIndex((83 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket84).AtIndex((84 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket85).AtIndex((85 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket86).AtIndex((86 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket87).AtIndex((87 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket88).AtIndex((88 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket89).AtIndex((89 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket90).AtIndex((90 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket91).AtIndex((91 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket92).AtIndex((92 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket93).AtIndex((93 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket94).AtIndex((94 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket95).AtIndex((95 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket96).AtIndex((96 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket97).AtIndex((97 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket98).AtIndex((98 * sizeof(Int32))).ToInteger(4);
            map.FluentlyConfigure(x => x.Bucket99).AtIndex((99 * sizeof(Int32))).ToInteger(4);
            AddMapping(map);
        }

        private void VersionMapping()
        {
            // Two bytes: major version at 0 and minor at 1. They are read as plain bytes, while
            // lookups in this class take the version as a double.
            var map = new ClassConfiguration<ControllerVersion>(2);
            map.FluentlyConfigure(s => s.MajorVersion).AtIndex(0).ToByte();
            map.FluentlyConfigure(s => s.MinorVersion).AtIndex(1).ToByte();
            AddMapping(map);
        }

        private void UpdateFirmwareArgsMapping()
        {
            // One flag byte plus ByteCountPerMsg data bytes, so the data array ends exactly at the
            // end of the buffer.
            var map = new ClassConfiguration<UpdateFirmwareArgs>(UpdateFirmwareArgs.ByteCountPerMsg + 1);
            // Three flags share byte 0 through bits 0, 1 and 2, and the remaining bits are not
            // mapped.
            map.FluentlyConfigure(s => s.IsOverwrite).AtIndex(0).ToBoolean().Bit(0);
            map.FluentlyConfigure(s => s.IsReboot).AtIndex(0).ToBoolean().Bit(1);
            map.FluentlyConfigure(s => s.IsUseNewFirmware).AtIndex(0).ToBoolean().Bit(2);
            // Written as 0 + 1 to mark that the data begins immediately after the flag byte. The
            // array length and the buffer length both come from ByteCountPerMsg, so they cannot
            // drift apart.
            map.FluentlyConfigure(s => s.Data).AtIndex(0+1).ToArrayOfLength(UpdateFirmwareArgs.ByteCountPerMsg).OfTypeByte();
            AddMapping(map);
        }

        private void LargePayloadMapping()
        {
            // Sets a buffer length of 1350 and binds no properties, then registers it under the
            // default range.
            var map = new ClassConfiguration<LargePayload>(1350);
            AddMapping(map);
        }

        private void AoCalibrationSettingsMapping()
        {
            // Layout up to 1.48: 5 bytes, a channel byte followed by four single-byte values in
            // tenths.
            var map = new ClassConfiguration<AoCalibrationSettings>(1 + 2 * 1 + 2 * 1);
            map.FluentlyConfigure(s => s.ChannelNo).AtIndex(0).ToByte();
            // A raw byte of 45 becomes 4.5.
            map.FluentlyConfigure(s => s.LowSp).AtIndex(1).ToDouble(1).DivideBy(10);
            map.FluentlyConfigure(s => s.LowActual).AtIndex(2).ToDouble(1).DivideBy(10);
            map.FluentlyConfigure(s => s.HighSp).AtIndex(3).ToDouble(1).DivideBy(10);
            map.FluentlyConfigure(s => s.HighActual).AtIndex(4).ToDouble(1).DivideBy(10);

            // The lower bound is written as the integer 0, which converts to 0.0.
            AddMapping(map, 0, 1.48);

            // Layout from 1.49: 9 bytes. The four values widen to 2 bytes each and switch to
            // hundredths, so their offsets become 1, 3, 5 and 7.
            map = new ClassConfiguration<AoCalibrationSettings>(1 + 2 * 2 + 2 * 2);
            map.FluentlyConfigure(s => s.ChannelNo).AtIndex(0).ToByte();
            // A raw 2-byte value of 1250 becomes 12.50.
            map.FluentlyConfigure(s => s.LowSp).AtIndex(1).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.LowActual).AtIndex(3).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.HighSp).AtIndex(5).ToDouble(2).DivideBy(100);
            map.FluentlyConfigure(s => s.HighActual).AtIndex(7).ToDouble(2).DivideBy(100);
            // Only the lower bound is passed, so this layout runs to the default 99.99.
            AddMapping(map, 1.49);
        }
    }
}
