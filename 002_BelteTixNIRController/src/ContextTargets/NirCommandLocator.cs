/*
 * Builds a table of controller command descriptions, keyed by command name and selected by the
 * connected controller's firmware version. The constructor creates the class-map locator and then
 * calls Initialize, which registers each name constant one or more times. Each registration pairs
 * a version range with a byte layout and with class maps that place typed objects in a response or
 * a request. Each public *Cmd property resolves its command on every access through
 * FindCommandByName, which uses the lazily fetched ControllerVersion. So the version delegate runs
 * on the first lookup rather than at construction, and ReadVersionCmd skips that lookup entirely.
 */
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;


namespace BelteTix.NIR.Controller.ContextTargets
{
    /// <summary>
    /// Holds no mutable state except the cached version, so the table built in the constructor
    /// stays fixed. The same instance can hand out commands for only one controller version at a
    /// time.
    /// </summary>
    public class NirCommandLocator
    {
        #region CommandNames

        /// <summary>
        /// Each constant's value is its own identifier text, so the key used at registration and
        /// the key used in lookup are the same string. Renaming a constant changes both together,
        /// but a registration and a property must use the same constant or the lookup name will not
        /// match.
        /// </summary>
        private const string ReadVersion = nameof(ReadVersion);
        private const string ReadSystemVariables = nameof(ReadSystemVariables);
        private const string WriteSystemVariables = nameof(WriteSystemVariables);
        private const string StartOnlineMeasurement = nameof(StartOnlineMeasurement);
        private const string StopOnlineMeasurement = nameof(StopOnlineMeasurement);
        private const string ReadOpt1Labels = nameof(ReadOpt1Labels);
        private const string ReadOpt2Labels = nameof(ReadOpt2Labels);
        private const string ReadOpt3Labels = nameof(ReadOpt3Labels);
        private const string WriteOpt1Labels = nameof(WriteOpt1Labels);
        private const string WriteOpt2Labels = nameof(WriteOpt2Labels);
        private const string WriteOpt3Labels = nameof(WriteOpt3Labels);
        private const string WriteActiveProduct = nameof(WriteActiveProduct);
        private const string ReadActiveProduct = nameof(ReadActiveProduct);
        private const string ReadCurrentTime = nameof(ReadCurrentTime);
        private const string WriteCurrentTime = nameof(WriteCurrentTime);
        private const string ReadSensorAt = nameof(ReadSensorAt);
        private const string ReadSensorConfigAt = nameof(ReadSensorConfigAt);
        private const string ReadOpto22Config = nameof(ReadOpto22Config);
        private const string WriteOpto22Config = nameof(WriteOpto22Config);
        private const string WriteClearErrors = nameof(WriteClearErrors);
        private const string WriteClearLampHourMeter = nameof(WriteClearLampHourMeter);
        private const string WriteClearCommCounters = nameof(WriteClearCommCounters);
        private const string WriteClearSampleTallyData = nameof(WriteClearSampleTallyData);
        private const string ReadNetInfo = nameof(ReadNetInfo);
        private const string WriteNetInfo = nameof(WriteNetInfo);
        private const string WriteSensorGainConfig = nameof(WriteSensorGainConfig);
        private const string WriteRunIndexes = nameof(WriteRunIndexes);
        private const string ReadRunIndexes = nameof(ReadRunIndexes);
        private const string ReadShiftReportPrimary = nameof(ReadShiftReportPrimary);
        private const string ReadProductAtIndex = nameof(ReadProductAtIndex);
        private const string ReadRunData = nameof(ReadRunData);
        private const string ReadSpcData = nameof(ReadSpcData);
        private const string ReadSpcActualData = nameof(ReadSpcActualData);
        private const string ReadAlarmEvents = nameof(ReadAlarmEvents);
        private const string ReadTallyData = nameof(ReadTallyData);
        private const string UpdateProductAtIndex = nameof(UpdateProductAtIndex);
        private const string ReadStartupTimestamp = nameof(ReadStartupTimestamp);
        private const string ReadCurrentAutoShift = nameof(ReadCurrentAutoShift);
        private const string WriteCurrentAutoShift = nameof(WriteCurrentAutoShift);
        private const string ReadAutoShiftData = nameof(ReadAutoShiftData);
        private const string WriteAutoShiftData = nameof(WriteAutoShiftData);
        private const string WriteUpdateFirmware = nameof(WriteUpdateFirmware);
        private const string SetAnalogOutput = nameof(SetAnalogOutput);
        private const string WriteActiveProductOi = nameof(WriteActiveProductOi);
        private const string ReadLargePayload = nameof(ReadLargePayload);
        private const string WriteAoCalSettings = nameof(WriteAoCalSettings);
        private const string ResetFactoryDefaults = nameof(ResetFactoryDefaults);
        
        #endregion

        /// <summary>
        /// Created once in the constructor and used by every mapping call in Initialize, so it must
        /// be assigned before Initialize runs. It is internal, so other code in the assembly can
        /// resolve the same class maps.
        /// </summary>
        internal readonly IClassMapLocator ClassMapLocator;
        /// <summary>
        /// Can hold several CommandByVersion entries under one name, each covering a different
        /// version range; FindItem picks among them using the version passed in.
        /// </summary>
        private readonly ItemByVersionLocator<CommandByVersion> _commandLocator = new ItemByVersionLocator<CommandByVersion>();
        /// <summary>
        /// Supplied by the caller and not invoked by the constructor; ControllerVersion calls it on
        /// the first command lookup, and again while it keeps returning NaN or 0.
        /// </summary>
        private readonly System.Func<double> _getVersion;
        /// <summary>
        /// NaN means the version has not been fetched yet. 0.0 is what a failed read returns, so
        /// it is fetched again on the next access.
        /// </summary>
        private double _controllerVersion = double.NaN;
        /// <summary>
        /// Kept in a field as well as being registered, so ReadVersionCmd can return it without
        /// going through the version-dependent lookup.
        /// </summary>
        private ControllerCommand _readVersionCmd;
        /// <summary>
        /// Reads the version lazily, on the first command lookup, instead of in the constructor.
        /// This lets the locator be built before the controller can be queried. Once a real value
        /// is read it is kept for the life of this instance, so a different controller needs a new
        /// locator. If _getVersion returns NaN or 0 (failed read), the next access calls it again.
        /// </summary>
        private double ControllerVersion
        {
            get
            {
                // IsNaN is needed because NaN never compares equal to itself, so a plain equality
                // test could not detect the unfetched state.
                if (double.IsNaN(_controllerVersion) || _controllerVersion == 0)
                    _controllerVersion = _getVersion();
                // If the delegate returns NaN or 0 again, that value is stored and returned, and
                // the next access tries the delegate once more.
                return _controllerVersion;
            }
        }

        #region CommandLocatorLayer Interface ===================================================


        /// <summary>
        /// Each of these properties runs a fresh lookup on every get, and the result depends on the
        /// cached version at that moment. Callers that hold the returned command keep the entry
        /// chosen at that time.
        /// </summary>
        public IControllerCommand ReadShiftReportPrimaryCmd => FindCommandByName(ReadShiftReportPrimary);
        public IControllerCommand ReadRunDataCmd => FindCommandByName(ReadRunData);
        public IControllerCommand ReadOpto22ConfigCmd => FindCommandByName(ReadOpto22Config);
        public IControllerCommand WriteOpto22ConfigCmd => FindCommandByName(WriteOpto22Config);
        
        /// <summary>
        /// Bypasses FindCommandByName, so obtaining the version command never reads
        /// ControllerVersion and never triggers _getVersion. Without this, fetching the version
        /// through this locator would depend on already knowing the version.
        /// </summary>
        public IControllerCommand ReadVersionCmd => _readVersionCmd;

        /// <summary>
        /// The start and stop entries each cover 0.0 to 99.99 with a single registration, so the
        /// version only matters for whether a matching entry is found.
        /// </summary>
        public IControllerCommand StartOnlineMeasurementCmd => FindCommandByName(StartOnlineMeasurement);
        public IControllerCommand StopOnlineMeasurementCmd => FindCommandByName(StopOnlineMeasurement);
        public IControllerCommand ReadActiveProductCmd => FindCommandByName(ReadActiveProduct);
        public IControllerCommand WriteActiveProductCmd => FindCommandByName(WriteActiveProduct);
        public IControllerCommand WriteUpdateFirmwareCmd => FindCommandByName(WriteUpdateFirmware);
        public IControllerCommand ReadOpt1LabelsCmd => FindCommandByName(ReadOpt1Labels);
        public IControllerCommand ReadOpt2LabelsCmd => FindCommandByName(ReadOpt2Labels);
        public IControllerCommand ReadOpt3LabelsCmd => FindCommandByName(ReadOpt3Labels);
        public IControllerCommand WriteOpt1LabelsCmd => FindCommandByName(WriteOpt1Labels);
        public IControllerCommand WriteOpt2LabelsCmd => FindCommandByName(WriteOpt2Labels);
        public IControllerCommand WriteOpt3LabelsCmd => FindCommandByName(WriteOpt3Labels);
        public IControllerCommand ReadAutoShiftDataCmd => FindCommandByName(ReadAutoShiftData);
        public IControllerCommand WriteAutoShiftDataCmd => FindCommandByName(WriteAutoShiftData);
        public IControllerCommand ReadCurrentTimeCmd => FindCommandByName(ReadCurrentTime);
        public IControllerCommand WriteCurrentTimeCmd => FindCommandByName(WriteCurrentTime);
        /// <summary>
        /// Property names here drop the Write prefix that the registry keys carry, for example
        /// ClearLampHourMeterCmd looks up WriteClearLampHourMeter.
        /// </summary>
        public IControllerCommand ClearLampHourMeterCmd => FindCommandByName(WriteClearLampHourMeter);
        public IControllerCommand ClearCommCountersCmd => FindCommandByName(WriteClearCommCounters);
        public IControllerCommand ClearErrorsCmd => FindCommandByName(WriteClearErrors);
        public IControllerCommand ReadTallyDataCmd => FindCommandByName(ReadTallyData);
        public IControllerCommand ReadSpcDataCmd => FindCommandByName(ReadSpcData);
        public IControllerCommand ReadSpcActualDataCmd => FindCommandByName(ReadSpcActualData);
        public IControllerCommand ReadAlarmEventsCmd => FindCommandByName(ReadAlarmEvents);
        public IControllerCommand ClearSampleTallyCmd => FindCommandByName(WriteClearSampleTallyData);
        /// <summary>
        /// Resolves to the 0.0–1.48 entry or the 1.49–99.99 entry; both share command code 60 and
        /// length, and differ only in which ProductData layout is written.
        /// </summary>
        public IControllerCommand UpdateProductAtIndexCmd => FindCommandByName(UpdateProductAtIndex);
        public IControllerCommand ReadNetInfoCmd => FindCommandByName(ReadNetInfo);
        public IControllerCommand WriteNetInfoCmd => FindCommandByName(WriteNetInfo);
        public IControllerCommand WriteSensorGainConfigCmd => FindCommandByName(WriteSensorGainConfig);
        public IControllerCommand ReadCurrentAutoShiftCmd => FindCommandByName(ReadCurrentAutoShift);
        public IControllerCommand WriteCurrentAutoShiftCmd => FindCommandByName(WriteCurrentAutoShift);
        public IControllerCommand ReadSensorConfigAtCmd => FindCommandByName(ReadSensorConfigAt);
        /// <summary>
        /// Has three registrations, 0.0–1.2, 1.21–1.48 and 1.49–99.99, each with its own response
        /// length and SensorReading layout. For example, a controller at version 1.3 falls in the
        /// middle range and gets response length 283.
        /// </summary>
        public IControllerCommand ReadSensorAtCmd => FindCommandByName(ReadSensorAt);
        public IControllerCommand ReadSystemVariablesCmd => FindCommandByName(ReadSystemVariables);
        public IControllerCommand WriteSystemVariablesCmd => FindCommandByName(WriteSystemVariables);
        public IControllerCommand ReadRunIndexesCmd => FindCommandByName(ReadRunIndexes);
        public IControllerCommand WriteRunIndexesCmd => FindCommandByName(WriteRunIndexes);
        public IControllerCommand ReadProductAtIndexCmd => FindCommandByName(ReadProductAtIndex);
        /// <summary>
        /// Resolves to a 3-byte request up to version 1.3 and a 5-byte request from 1.31; neither
        /// entry has a send mapping.
        /// </summary>
        public IControllerCommand SetAnalogOutputCmd => FindCommandByName(SetAnalogOutput);
        public IControllerCommand WriteActiveProductOiCmd => FindCommandByName(WriteActiveProductOi);
        public IControllerCommand ReadLargePayloadCmd => FindCommandByName(ReadLargePayload);
        public IControllerCommand WriteAoCalSettingsCmd => FindCommandByName(WriteAoCalSettings);
        /// <summary>
        /// Single registration from 0.0 to 99.99 with no class maps attached.
        /// </summary>
        public IControllerCommand ResetFactoryDefaultsCmd => FindCommandByName(ResetFactoryDefaults);

        #endregion

        /// <summary>
        /// Construction only stores the delegate and builds the table; the delegate is first called
        /// by a later *Cmd lookup other than ReadVersionCmd.
        /// </summary>
        public NirCommandLocator(System.Func<double> getVersion)
        {
            _getVersion = getVersion;
            // Must precede Initialize, because every AddResponseMapping and AddSendMapping call
            // there reads ClassMapLocator; with the order reversed those calls would dereference
            // null.
            ClassMapLocator = new NirClassMapLocator();
            // Runs once per instance; calling it again would register duplicate entries for every
            // name in the same registry.
            Initialize();
        }

        /// <summary>
        /// Each block builds a ControllerCommand and attaches zero or more class maps. Response
        /// maps use responseOffset and send maps use writeOffset. The block then registers the
        /// command under its name constant. Where a command has several blocks, they share the
        /// command code, and their version ranges do not overlap in the shown values.
        /// </summary>
        private void Initialize()
        {
            // ==============================================================================
            //              Controller Commands
            //
            // ==============================================================================

            //ComRomID_TP       Comm Cmd  Resp Len  From Version    To Version    Cmd Name

            // == ClearLampHourMeter ====================================================================
            var clearLampHourMeter = new ControllerCommand(48, 2, 1, 0.0, 99.99);

            // Carries no class map, so this entry describes only the command code, lengths and
            // version range.
            _commandLocator.RegisterItem(
                WriteClearLampHourMeter, new CommandByVersion(clearLampHourMeter));


            // == ReadControllerVersion =================================================================
            _readVersionCmd = new ControllerCommand(49, 1, 3, 0.0, 99.99);

            // Maps ControllerVersion at offset 1 of a 3-byte response, which leaves two bytes from
            // the payload start. The default class map is used because the version is not known
            // when this is read.
            _readVersionCmd.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<ControllerVersion>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            // Also registered by name for completeness, but the public property returns the field
            // directly, so this entry is not reached through ReadVersionCmd.
            _commandLocator.RegisterItem(
                ReadVersion, new CommandByVersion(_readVersionCmd));


            // == ReadSystemVariables ===================================================================
            var readSystemVariables = new ControllerCommand(50, 1, 103, 0.0, 99.99);

            // Same pattern as most reads below: status byte 1 at offset 1 and status byte 2 at
            // offset 2, with the payload starting at 3.
            readSystemVariables.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readSystemVariables.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            // Response length 103 minus payload offset 3 leaves 100 bytes. That equals the write
            // request below, 101 minus write offset 1, so the read and the write use the same span
            // for SystemVariables.
            readSystemVariables.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SystemVariables>(),
                responseOffset: 3
            );

            _commandLocator.RegisterItem(
                ReadSystemVariables, new CommandByVersion(readSystemVariables));


            // == WriteSystemVariables ==================================================================
            var writeSystemVariables = new ControllerCommand(51, 101, 1, 0.0, 99.99);

            // The request's first byte precedes the mapped object, so the SystemVariables bytes
            // start at offset 1 of the 101-byte request.
            writeSystemVariables.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SystemVariables>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteSystemVariables, new CommandByVersion(writeSystemVariables));


            // == WriteAoCalSetings version ≤ 1.48 =====================================================
            var writeAoCalSettingsv1 = new ControllerCommand(52, 20, 1, 0.0, 1.48);

            // Uses the default AoCalibrationSettings layout and is selected only for versions up
            // to 1.48.
            writeAoCalSettingsv1.AddSendMapping(
                ClassMapLocator.GetMappingOfType<AoCalibrationSettings>(),
                1);

            _commandLocator.RegisterItem(
                WriteAoCalSettings, new CommandByVersion(writeAoCalSettingsv1));


            // == WriteAoCalSetings version ≥ 1.49 =====================================================
            var writeAoCalSettingsv149 = new ControllerCommand(52, 20, 1, 1.49, 99.99);

            // Identical code and lengths to the entry above; the only difference is the layout
            // requested with the 1.49 argument. That argument fixes the layout at registration
            // rather than following the live controller version.
            writeAoCalSettingsv149.AddSendMapping(
                ClassMapLocator.GetMappingOfType<AoCalibrationSettings>(1.49),
                1);

            _commandLocator.RegisterItem(
                WriteAoCalSettings, new CommandByVersion(writeAoCalSettingsv149));


            // == ReadOpt1Labels ===================================================================
            var readOpt1labels = new ControllerCommand(53, 1, 376, 0.0, 99.99);

            // Response 376 minus payload offset 3 leaves 373 bytes, matching the write commands
            // below, where 374 minus write offset 1 also leaves 373.
            readOpt1labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readOpt1labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readOpt1labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.OptionalLabelSettings>(),
                responseOffset: 3
            );

            // The three option-label reads differ only in command code, 53, 54 and 55, and share
            // one OptionalLabelSettings layout.
            _commandLocator.RegisterItem(
                ReadOpt1Labels, new CommandByVersion(readOpt1labels));


            // == ReadOpt2Labels ===================================================================
            var readOpt2labels = new ControllerCommand(54, 1, 376, 0.0, 99.99);

            readOpt2labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readOpt2labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readOpt2labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.OptionalLabelSettings>(),
                responseOffset: 3
            );

            // Registered under its own key, so ReadOpt2LabelsCmd never returns the command-53 or
            // command-55 entry.
            _commandLocator.RegisterItem(
                ReadOpt2Labels, new CommandByVersion(readOpt2labels));


            // == ReadOpt3Labels ===================================================================
            var readOpt3labels = new ControllerCommand(55, 1, 376, 0.0, 99.99);

            readOpt3labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readOpt3labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readOpt3labels.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.OptionalLabelSettings>(),
                responseOffset: 3
            );

            // Last of the three label reads; code 55 with the same 376-byte response.
            _commandLocator.RegisterItem(
                ReadOpt3Labels, new CommandByVersion(readOpt3labels));


            // == ResetFactoryDefaults =============================================================
            var resetFactoryDefaults = new ControllerCommand(56, 1, 1, 0.0, 99.99);

            // No class map; only the code, the 1-byte request and the 1-byte response are
            // described.
            _commandLocator.RegisterItem(
                ResetFactoryDefaults, new CommandByVersion(resetFactoryDefaults));


            // == ReadProductAtIndex version ≤ V1.48 ===============================================
            var readProductAtIndexV1_1 = new ControllerCommand(57, 2, 203, 0.0, 1.48);

            // The request is 2 bytes, one more than the plain reads; no send mapping is attached
            // to fill it.
            readProductAtIndexV1_1.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readProductAtIndexV1_1.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readProductAtIndexV1_1.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProductData>(),
                responseOffset: 3
            );

            _commandLocator.RegisterItem(
                ReadProductAtIndex, new CommandByVersion(readProductAtIndexV1_1));


            // == ReadProductAtIndex version ≥ V1.49 ===============================================
            var readProductAtIndexV1_2 = new ControllerCommand(57, 2, 203, 1.49, 99.99);

            readProductAtIndexV1_2.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readProductAtIndexV1_2.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            // Same command code 57 and 203-byte response as the older entry; only the ProductData
            // layout differs, with the 1.49 version passed to the class-map locator.
            readProductAtIndexV1_2.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProductData>(1.49),
                responseOffset: 3
            );

            // With both ranges registered under ReadProductAtIndex, a controller at 1.48 gets the
            // entry above and one at 1.49 gets this one.
            _commandLocator.RegisterItem(
                ReadProductAtIndex, new CommandByVersion(readProductAtIndexV1_2));


            // == StopOnlineMeasurement =================================================================
            var stopOnlineMeasurement = new ControllerCommand(58, 1, 1, 0.0, 99.99);


            _commandLocator.RegisterItem(
                StopOnlineMeasurement, new CommandByVersion(stopOnlineMeasurement));


            // == StartOnlineMeasurement ================================================================
            var startOnlineMeasurement = new ControllerCommand(59, 1, 1, 0.0, 99.99);

            _commandLocator.RegisterItem(
                StartOnlineMeasurement, new CommandByVersion(startOnlineMeasurement));


            // == UpdateProductAtIndex version ≤ 1.48 ==============================================================
            var updateProductAtIndexv1_0 = new ControllerCommand(60, 202, 1, 0.0, 1.48);

            // Write offset 2 leaves offset 1 outside the mapped ProductData. The span after it,
            // 202 minus 2, is 200 bytes. That matches the read side, where 203 minus offset 3 also
            // leaves 200.
            updateProductAtIndexv1_0.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProductData>(),
                writeOffset: 2
            );

            _commandLocator.RegisterItem(
                UpdateProductAtIndex, new CommandByVersion(updateProductAtIndexv1_0));


            // == UpdateProductAtIndex version ≥ 1.49 ==============================================================
            var updateProductAtIndexv1_1 = new ControllerCommand(60, 202, 1, 1.49, 99.99);

            // The 1.49 layout is chosen when this entry is registered, matching the
            // ReadProductAtIndex entry for the same range.
            updateProductAtIndexv1_1.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProductData>(1.49),
                writeOffset: 2
            );

            _commandLocator.RegisterItem(
                UpdateProductAtIndex, new CommandByVersion(updateProductAtIndexv1_1));


            // == ReadLargePayload ===============================================================
            var readLargePayload = new ControllerCommand(61, 1, 1350, 0.0, 99.99);

            // Offset 0 places LargePayload at the first response byte, with no status bytes mapped
            // before it, across the full 1350-byte response.
            readLargePayload.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.LargePayload>(),
                responseOffset: 0 // no length byte
            );

            _commandLocator.RegisterItem(
                ReadLargePayload, new CommandByVersion(readLargePayload));


            // == ReadActiveProduct =====================================================================
            var readActiveProduct = new ControllerCommand(63, 1, 66, 0.0, 99.99);

            // No status bytes are mapped here; ActiveProductArgs starts right at offset 1 of a
            // 66-byte response. The write command below uses the same 66 length and offset.
            readActiveProduct.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ActiveProductArgs>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadActiveProduct, new CommandByVersion(readActiveProduct));


            // == WriteOpt1Labels =====================================================================
            var writeOpt1Labels = new ControllerCommand(64, 374, 1, 0.0, 99.99);

            // The write codes 64 to 66 pair with read codes 53 to 55 and share the same
            // OptionalLabelSettings layout.
            writeOpt1Labels.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.OptionalLabelSettings>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteOpt1Labels, new CommandByVersion(writeOpt1Labels));


            // == WriteOpt2Labels =====================================================================
            var writeOpt2Labels = new ControllerCommand(65, 374, 1, 0.0, 99.99);

            writeOpt2Labels.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.OptionalLabelSettings>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteOpt2Labels, new CommandByVersion(writeOpt2Labels));


            // == WriteOpt3Labels =====================================================================
            var writeOpt3Labels = new ControllerCommand(66, 374, 1, 0.0, 99.99);

            writeOpt3Labels.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.OptionalLabelSettings>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteOpt3Labels, new CommandByVersion(writeOpt3Labels));


            // == ReadAutoShiftData =================================================================
            var readAutoShiftData = new ControllerCommand(67, 1, 298, 0.0, 99.99);

            // Response 298 minus offset 3 leaves 295 bytes, matching the write below, where 296
            // minus offset 1 also leaves 295.
            readAutoShiftData.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readAutoShiftData.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readAutoShiftData.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.AutoShiftData>(),
                responseOffset: 3
            );

            _commandLocator.RegisterItem(
                ReadAutoShiftData, new CommandByVersion(readAutoShiftData));


            // == WriteAutoShiftData =================================================================
            var writeAutoShiftData = new ControllerCommand(68, 296, 1, 0.0, 99.99);

            // Writes the same AutoShiftData layout that the read maps, starting after the first
            // request byte.
            writeAutoShiftData.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.AutoShiftData>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteAutoShiftData, new CommandByVersion(writeAutoShiftData));


            // == WriteActiveProduct ====================================================================
            var writeActiveProduct = new ControllerCommand(69, 66, 1, 0.0, 99.99);

            // Mirrors ReadActiveProduct: 66 bytes with ActiveProductArgs at offset 1.
            writeActiveProduct.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ActiveProductArgs>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteActiveProduct, new CommandByVersion(writeActiveProduct));


            // == ReadShiftReportPrimary version ≤ 1.48 ========================================================
            var readShiftReportV1_1 = new ControllerCommand(70, 1, 1002, 0.0, 1.48);


            // Maps ControllerRun at offset 1 and ProductData at offset 2 of a 1002-byte response,
            // with the default ProductData layout for versions up to 1.48.
            readShiftReportV1_1.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ControllerRun>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readShiftReportV1_1.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProductData>(),
                responseOffset: 2
            );

            _commandLocator.RegisterItem(
                ReadShiftReportPrimary, new CommandByVersion(readShiftReportV1_1));


            // == ReadShiftReportPrimary version ≥ 1.49 ========================================================
            var readShiftReportV1_2 = new ControllerCommand(70, 1, 1002, 1.49, 99.99);

            readShiftReportV1_2.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ControllerRun>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            // Differs from the older entry only in selecting the 1.49 ProductData layout; code 70
            // and length 1002 are unchanged.
            readShiftReportV1_2.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProductData>(1.49),
                responseOffset: 2
            );

            _commandLocator.RegisterItem(
                ReadShiftReportPrimary, new CommandByVersion(readShiftReportV1_2));


            // == ReadCurrentTime =======================================================================
            var readCurrentTime = new ControllerCommand(71, 1, 6, 0.0, 99.99);

            // DateTime is resolved through the same class-map locator as the protocol types; it is
            // mapped from offset 1 of a 6-byte response.
            readCurrentTime.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<System.DateTime>(),
                responseOffset: 1
            );

            _commandLocator.RegisterItem(
                ReadCurrentTime, new CommandByVersion(readCurrentTime));


            // == WriteCurrentTime ======================================================================
            var writeCurrentTime = new ControllerCommand(72, 6, 1, 0.0, 99.99);

            // Uses the same DateTime class map to write the time into the 6-byte request, starting
            // at offset 1.
            writeCurrentTime.AddSendMapping(
                ClassMapLocator.GetMappingOfType<System.DateTime>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteCurrentTime, new CommandByVersion(writeCurrentTime));


            // == ClearCommCounters ====================================================================
            var clearCommCounters = new ControllerCommand(73, 1, 1, 0.0, 99.99);

            // No class map; only the code, lengths and version range are described.
            _commandLocator.RegisterItem(
                WriteClearCommCounters, new CommandByVersion(clearCommCounters));


            // == ReadSensorAt version ≤ 1.2 ==================================================================
            var readSensorAtV1_05 = new ControllerCommand(74, 3, 279, 0.0, 1.2);

            // Covers 0.0 through 1.2 with a 279-byte response and the default SensorReading
            // layout.
            readSensorAtV1_05.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SensorReading>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadSensorAt, new CommandByVersion(readSensorAtV1_05));


            // == ReadSensorAt version ≤ 1.48 && ≥ 1.21 =======================================================
            var readSensorAtV1_2 = new ControllerCommand(74, 3, 283, 1.21, 1.48);

            // The middle range, 1.21–1.48, grows the response to 283 bytes and uses the 1.21
            // SensorReading layout.
            readSensorAtV1_2.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SensorReading>(1.21),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadSensorAt, new CommandByVersion(readSensorAtV1_2));


            // == ReadSensorAt version ≥ 1.49 ======================================================
            var readSensorAtV1_3 = new ControllerCommand(74, 3, 350, 1.49, 99.99);

            // From 1.49 the response is 350 bytes and the 1.49 layout is used.
            readSensorAtV1_3.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SensorReading>(1.49),
                responseOffset: 1 // response offset does not include the length byte
            );

            // Third registration under the same key; FindItem chooses among the three by the
            // cached controller version.
            _commandLocator.RegisterItem(
                ReadSensorAt, new CommandByVersion(readSensorAtV1_3));

            // == ReadSensorConfigAt==================================================================
            var readSensorConfig = new ControllerCommand(75, 2, 150, 0.0, 99.99);

            // Registered once for 0.0–99.99, so this 1.49 SensorConfiguration layout is used
            // whatever version the controller reports.
            readSensorConfig.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SensorConfiguration>(1.49),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadSensorConfigAt, new CommandByVersion(readSensorConfig));


            // == SetAnalogOutput version ≤ 1.3 =======================================================
            var setAnalogOutputV1_0 = new ControllerCommand(76, 3, 1, 0.0, 1.3);

            // No send mapping, so the request bytes after the command are not filled by a class
            // map in this table.
            _commandLocator.RegisterItem(
                SetAnalogOutput, new CommandByVersion(setAnalogOutputV1_0));

            // Only difference in version 1.31 is optional bytes field,
            // previous commands work as is
            var setAnalogOutputV1_31 = new ControllerCommand(76, 5, 1, 1.31, 99.99);

            // Replaces the 3-byte entry from 1.31 onward with a 5-byte request, still without a
            // send mapping.
            _commandLocator.RegisterItem(
                SetAnalogOutput, new CommandByVersion(setAnalogOutputV1_31));


            // == ReadOpto22Config===================================================================
            var readOpto22 = new ControllerCommand(77, 1, 3, 0.0, 99.99);

            // Opto22States occupies offsets 1–2 of the 3-byte response; the write below uses the
            // same span in a 3-byte request.
            readOpto22.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.Opto22States>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadOpto22Config, new CommandByVersion(readOpto22));


            // == WriteOpto22Config ==================================================================
            var writeOpto22Config = new ControllerCommand(78, 3, 1, 0.0, 99.99);

            writeOpto22Config.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.Opto22States>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteOpto22Config, new CommandByVersion(writeOpto22Config));


            // == ReadAlarmEvents ======================================================================
            var readAlarmEvents = new ControllerCommand(79, 1, 653, 0.0, 99.99);

            // The payload starts at offset 3, as in the reads that map two status bytes, but no
            // status-byte maps are added to this command.
            readAlarmEvents.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.AlarmEventsCollection>(),
                responseOffset: 3 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadAlarmEvents, new CommandByVersion(readAlarmEvents));


            // == ReadSpcData version ≤ V1.44 =======================================================
            var readSpcDataV1_44 = new ControllerCommand(80, 2, 150, 0.0, 1.44);

            // Selected up to 1.44; SpcData uses the 1.44 layout, with alarm counts following 100
            // bytes after the payload start.
            readSpcDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readSpcDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readSpcDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SpcData>(1.44),
                responseOffset: 3
            );

            readSpcDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 103 // 3 + 100
            );

            _commandLocator.RegisterItem(
                ReadSpcData, new CommandByVersion(readSpcDataV1_44));


            // == ReadSpcData version ≥ V1.45 & < V1.49 =============================================
            var readSpcDataV1_45 = new ControllerCommand(80, 2, 150, 1.45, 1.48);

            // Same code, lengths and offsets as the 1.44 entry; only the SpcData layout passed to
            // the class-map locator changes, to 1.45.
            readSpcDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readSpcDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readSpcDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SpcData>(1.45),
                responseOffset: 3
            );

            readSpcDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 103 // 3 + 100
            );

            _commandLocator.RegisterItem(
                ReadSpcData, new CommandByVersion(readSpcDataV1_45));

            // The 1.49 entry grows the response from 150 to 200 bytes and switches to the 1.49
            // SpcData layout, while keeping alarm counts at offset 103.
            var readSpcDataV1_49 = new ControllerCommand(80, 2, 200, 1.49, 99.99);

            readSpcDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readSpcDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readSpcDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SpcData>(1.49),
                responseOffset: 3
            );

            // Alarm counts stay 100 bytes after SpcData's start in all three ReadSpcData entries,
            // regardless of the layout version.
            readSpcDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 103 // 3 + 100
            );

            _commandLocator.RegisterItem(
                ReadSpcData, new CommandByVersion(readSpcDataV1_49));


            // == ClearErrors ====================================================================
            var clearErrors = new ControllerCommand(81, 1, 1, 0.0, 99.99);

            _commandLocator.RegisterItem(
                WriteClearErrors, new CommandByVersion(clearErrors));


            // == ReadTallyData version ≤ 1.44 =======================================================
            var readTallyDataV1_44 = new ControllerCommand(82, 3, 450, 0.0, 1.44);

            // Tally reads take a 3-byte request and place ProcessAlarmCounts 400 bytes after the
            // TallyData start.
            readTallyDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readTallyDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readTallyDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.TallyData>(1.44),
                responseOffset: 3
            );

            readTallyDataV1_44.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 403 // 3 + 400
            );

            _commandLocator.RegisterItem(
                ReadTallyData, new CommandByVersion(readTallyDataV1_44));


            // == ReadTallyData version ≥ 1.45 && < 1.49 =============================================
            var readTallyDataV1_45 = new ControllerCommand(82, 3, 450, 1.45, 1.48);

            // Same 450-byte response as the 1.44 entry; only the TallyData layout version differs.
            readTallyDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readTallyDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readTallyDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.TallyData>(1.45),
                responseOffset: 3
            );

            readTallyDataV1_45.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 403 // 3 + 400
            );

            _commandLocator.RegisterItem(
                ReadTallyData, new CommandByVersion(readTallyDataV1_45));


            // == ReadTallyData version ≥ 1.49 =======================================================
            var readTallyDataV1_49 = new ControllerCommand(82, 3, 470, 1.49, 99.99);

            // From 1.49 the response grows to 470 bytes, and the alarm counts offset stays at 403.
            readTallyDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readTallyDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            readTallyDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.TallyData>(1.49),
                responseOffset: 3
            );

            readTallyDataV1_49.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 403 // 3 + 400
            );

            _commandLocator.RegisterItem(
                ReadTallyData, new CommandByVersion(readTallyDataV1_49));


            // == ClearSampleTallyData ==================================================================
            var clearSampleTallyData = new ControllerCommand(83, 2, 1, 0.0, 99.99);

            // The request is 2 bytes with no send mapping.
            _commandLocator.RegisterItem(
                WriteClearSampleTallyData, new CommandByVersion(clearSampleTallyData));


            // == ReadRunData ====================================================================
            var readRunData = new ControllerCommand(84, 3, 170, 0.0, 99.99);

            // CurrentRunInfo starts at offset 1 with no status-byte maps; the request is 3 bytes,
            // and no send mapping fills it.
            readRunData.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.CurrentRunInfo>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadRunData, new CommandByVersion(readRunData));


            // == ReadNetInfo ====================================================================
            var readNetInfo = new ControllerCommand(87, 1, 36, 0, 99.99);

            // Response 36 minus offset 3 leaves 33 bytes, matching the write below, where 34 minus
            // offset 1 also leaves 33 bytes for IpAddressInfo.
            readNetInfo.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.IpAddressInfo>(),
                responseOffset: 3 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadNetInfo, new CommandByVersion(readNetInfo));


            // == WriteNetInfo ===================================================================
            var writeNetInfo = new ControllerCommand(88, 34, 1, 0.0, 99.99);

            // Writes IpAddressInfo starting after the first request byte, mirroring the read's
            // layout.
            writeNetInfo.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.IpAddressInfo>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteNetInfo, new CommandByVersion(writeNetInfo));


            // == WriteSensorGainSettings ===============================================================
            var writeSensorGainSettings = new ControllerCommand(89, 10, 1, 1.3, 99.99);

            // Registered only from version 1.3 upward, unlike most commands here that start at
            // 0.0. Write offset 2 leaves offset 1 outside the mapped SensorGainConfig in the
            // 10-byte request.
            writeSensorGainSettings.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SensorGainConfig>(),
                writeOffset: 2
            );

            _commandLocator.RegisterItem(
                WriteSensorGainConfig, new CommandByVersion(writeSensorGainSettings));


            // == ReadRunIndexes ========================================================================
            var readRunIndexes = new ControllerCommand(90, 1, 9, 0.0, 99.99);

            // Response 9 minus offset 3 leaves 6 bytes, matching the write below, where 7 minus
            // offset 1 also leaves 6.
            readRunIndexes.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.RunIndexes>(),
                responseOffset: 3 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadRunIndexes, new CommandByVersion(readRunIndexes));


            // == WriteRunIndexes =======================================================================
            var writeRunIndexes = new ControllerCommand(91, 7, 1, 0.0, 99.99);

            // Writes RunIndexes from offset 1 of the 7-byte request.
            writeRunIndexes.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.RunIndexes>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteRunIndexes, new CommandByVersion(writeRunIndexes));


            // == WriteCurrentAutoShift =================================================================
            var writeCurrentAutoShift = new ControllerCommand(94, 3, 1, 0.0, 99.99);

            // Request 3 minus offset 1 leaves 2 bytes, the same span the read below maps from its
            // 3-byte response.
            writeCurrentAutoShift.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.AutoShiftCurrentRotation>(),
                writeOffset: 1
            );

            _commandLocator.RegisterItem(
                WriteCurrentAutoShift, new CommandByVersion(writeCurrentAutoShift));


            // == ReadCurrentAutoShift ==================================================================
            var readCurrentAutoShift = new ControllerCommand(95, 1, 3, 0.0, 99.99);

            // Reads AutoShiftCurrentRotation from offset 1, mirroring the write above.
            readCurrentAutoShift.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.AutoShiftCurrentRotation>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            _commandLocator.RegisterItem(
                ReadCurrentAutoShift, new CommandByVersion(readCurrentAutoShift));


            // == ReadSpcDataActual version ≥ V1.49 =================================================
            var readSpcDataActual = new ControllerCommand(96, 1, 1450, 1.49, 99.99);

            // Registered only for 1.49–99.99, so no entry exists under this name for earlier
            // versions.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte1>(),
                responseOffset: 1 // response offset does not include the length byte
            );

            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.HostStatusByte2>(),
                responseOffset: 2
            );

            // SpcDataActual starts at offset 5, so offsets 3 and 4 between the status bytes and
            // the payload are not mapped.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.SpcDataActual>(),
                responseOffset: 5
            );

            // Several maps here share a type, and referenceName, taken from the SpcDataActual
            // property through an expression, distinguishes which property each fills. A property
            // rename updates the string automatically. Alarm counts for the first block start at 5
            // + 216 = 221.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 5 + 216,
                referenceName: ReflectOn<SpcDataActual>.GetProperty(x => x.AlarmCountsM1).Name
            );

            // Measured values follow 40 bytes after the first alarm counts: 5 + 256 = 261.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessMeasuredValues>(),
                responseOffset: 5 + 256,
                referenceName: ReflectOn<SpcDataActual>.GetProperty(x => x.ProcessValuesM1).Name
            );

            // The second block starts 480 bytes after the first, at 216 + 480 = 696, so alarm
            // counts land at 5 + 696 = 701.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessAlarmCounts>(),
                responseOffset: 5 + 696,
                referenceName: ReflectOn<SpcDataActual>.GetProperty(x => x.AlarmCountsM2).Name
            );

            // As in the first block, the measured values sit 40 bytes after the alarm counts: 5 +
            // 736 = 741.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.ProcessMeasuredValues>(),
                responseOffset: 5 + 736,
                referenceName: ReflectOn<SpcDataActual>.GetProperty(x => x.ProcessValuesM2).Name
            );

            // Placed 440 bytes after the second measured values, as in the first block: 5 + 1176 =
            // 1181, inside the 1450-byte response.
            readSpcDataActual.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.CommunicationStats>(),
                responseOffset: 5 + 1176
            );

            // Registered under ReadSpcActualData; the public property that looks it up is
            // ReadSpcActualDataCmd.
            _commandLocator.RegisterItem(
                ReadSpcActualData, new CommandByVersion(readSpcDataActual));


            // == ReadStartupTimestamp ================================================================
            var readStartupTimestamp = new ControllerCommand(97, 1, 6, 0.0, 99.99);

            // Uses the same DateTime class map, offset and 6-byte response as ReadCurrentTime,
            // under code 97.
            readStartupTimestamp.AddResponseMapping(
                ClassMapLocator.GetMappingOfType<System.DateTime>(),
                responseOffset: 1
            );

            _commandLocator.RegisterItem(
                ReadStartupTimestamp, new CommandByVersion(readStartupTimestamp));


            // == WriteActiveProductOi ================================================================
            var writeActiveProductOi = new ControllerCommand(98, 2, 1, 0.0, 99.99);

            // The request is 2 bytes with no send mapping.
            _commandLocator.RegisterItem(
                WriteActiveProductOi, new CommandByVersion(writeActiveProductOi));


            // == WriteUpdateFirmware ================================================================
            /*
                Since most NIR devices are inside an explosive atmosphere,
                a hardware switch is required in order to begin the firmware upgrade.
                If the hardware switch is engaged, then the device goes into bootloader
                mode, otherwise this command is ignored.
            */
            var writeUpdateFirmware = new ControllerCommand(120, 514, 1, 0.0, 99.99);

            // UpdateFirmwareArgs is written from offset 1 of the 514-byte request, the largest
            // request in this table.
            writeUpdateFirmware.AddSendMapping(
                ClassMapLocator.GetMappingOfType<BelteTix.NIR.Controller.Common.UpdateFirmwareArgs>(),
                writeOffset: 1
            );

            // Last registration; after this the table is complete, and nothing in this class adds
            // entries later.
            _commandLocator.RegisterItem(
                WriteUpdateFirmware, new CommandByVersion(writeUpdateFirmware));
        }

        /// <summary>
        /// Passes the cached ControllerVersion to the registry and returns the chosen entry's
        /// Command. This is the first point where _getVersion can run. For example, with version
        /// 1.45, ReadSpcData resolves to the 1.45–1.48 entry.
        /// </summary>
        private IControllerCommand FindCommandByName(string name) => _commandLocator.FindItem(name, ControllerVersion).Command;
    }
}
