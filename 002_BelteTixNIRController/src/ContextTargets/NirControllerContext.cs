using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using BelteTix.NIR.Controller.Common;

namespace BelteTix.NIR.Controller.ContextTargets
{
    /// <summary>
    /// NIR controller client. Each command object comes from the shared locator and keeps its
    /// buffer between calls, so two calls on one instance from different threads can overwrite each
    /// other's buffer bytes.
    /// </summary>
    public class NirControllerContext: ControllerContextGeneric<NirCommandLocator>, INirControllerContext
    {
        /// <summary>
        /// Construct the NIR controller communication context.
        /// </summary>
        /// <param name="controllerConnection">Communication link information to the controller.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public NirControllerContext(Connection controllerConnection):
            this(new RabbitTcpClient(controllerConnection))
        {
            
        }

        /// <summary>
        /// Construct the NIR controller communication context.
        /// </summary>
        /// <param name="rabbitClient">Communication link to the controller.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public NirControllerContext(IRabbitClient rabbitClient) :
            base(rabbitClient)
        {
            // The locator gets GetVersion as a delegate rather than a value, so it can ask for the
            // version when it needs it, not while this constructor is still running.
            ControllerCommands = new NirCommandLocator (GetVersion);
        }

        internal sealed override NirCommandLocator ControllerCommands { get; set; }

        /// <summary>
        /// Update the rabbit connection to the client.
        /// This allows changing the NIR controller connection address.
        /// </summary>
        /// <param name="hostName">Device ip address or hostname.</param>
        /// <param name="tcpipTimeout">Connection timeout value.</param>
        public virtual void UpdateConnection(string hostName, int tcpipTimeout)
        {
            // Replaces the connection on the existing client, so this context and its command
            // locator stay in place.
            RabbitClient.ControllerConnection = new Connection(hostName,tcpipTimeout);
        }

        /// <summary>
        /// Return the controller context device type.
        /// </summary>
        /// <remarks>
        /// This can/should be used by downstream users to differentiate between communication contexts.
        /// </remarks>
        public virtual DeviceType DeviceType => DeviceType.Nir;

        /// <summary>
        /// Gets or sets the network DIO configuration.
        /// </summary>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual Opto22States DioStatus
        {
            get
            {
                Log.Debug("Read discrete IO.");
                var data = GetByteStreamData(ControllerCommands.ReadOpto22ConfigCmd);
                return ControllerCommands.ReadOpto22ConfigCmd.ComposeObject<Opto22States>(data);
            }
            set
            {
                Log.Debug("Write discrete IO.");
                // The buffer is filled before sending; ExecuteCommand sends whatever the command
                // object holds at that moment.
                ControllerCommands.WriteOpto22ConfigCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteOpto22ConfigCmd);
            }
        }

        /// <summary>
        /// Gets and sets the current ip address and network configuration of the controller.
        /// </summary>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual IpAddressInfo IpAddressInfo
        {
            get
            {
                Log.Debug("Read IP address info.");
                var data = GetByteStreamData(ControllerCommands.ReadNetInfoCmd);
                return ControllerCommands.ReadNetInfoCmd.ComposeObject<IpAddressInfo>(data);
            }
            set
            {
                Log.Debug("Write IP address info.");
                ControllerCommands.WriteNetInfoCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteNetInfoCmd);
            }
        }

        /// <summary>
        /// Update the system configuration variables.
        /// </summary>
        /// <param name="systemVariables"></param>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual void WriteSystemVariables(SystemVariables systemVariables)
        {
            Log.Debug("Write System Variables.");
            ControllerCommands.WriteSystemVariablesCmd.ComposeCommandBuffer(systemVariables);
            ExecuteCommand(ControllerCommands.WriteSystemVariablesCmd);
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Get the system configuration variables that the controller is currently using.
        /// </summary>
        /// <returns>
        /// -Tcpip Timeout value in milliseconds
        /// </returns>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual SystemVariables ReadSystemVariables()
        {
            Log.Debug("Read System Variables.");
            var data = GetByteStreamData(ControllerCommands.ReadSystemVariablesCmd);
            return ControllerCommands.ReadSystemVariablesCmd.ComposeObject<SystemVariables>(data);
        }

        /// <summary>
        /// Gets or sets the Controller Clock.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -Seconds = Controller Clock.Second    - 0
        /// </para>
        /// <para>
        /// -Minutes = Controller Clock.Minute    - 1
        /// </para>
        /// <para>
        /// -Hours = Controller Clock.Hours       - 2
        /// </para>
        /// <para>
        /// -DayOfMonth = Controller Clock.Day    - 3
        /// </para>
        /// <para>
        /// -Month = Controller Clock.Month       - 4
        /// </para>
        /// <para>
        /// -Year Controller Clock.Year      - 5
        /// </para>
        /// <para>
        /// -DayOfWeek = Controller Clock.DayOfWeek  - 6
        /// </para>
        /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual DateTime ControllerClock
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadCurrentTimeCmd);
                return ControllerCommands.ReadCurrentTimeCmd.ComposeObject<DateTime>(data);
            }
            set
            {
                ControllerCommands.WriteCurrentTimeCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteCurrentTimeCmd);
            }
        }

        /// <summary>
        /// Gets or Sets the labels and Settings for option 1.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -PopupTitle = OptionalLabel1Settings.PopupTitle             – 0 – 24 chars
        /// </para>
        /// <para>
        /// -Unused Chars = Any Unused Chars in the Popup Title  – 25 – 29 chars
        /// </para>
        /// <para>
        /// -Unit Label = OptionalLabel1Settings.UnitLabel              – 30 – 39 chars
        /// </para>
        /// <para>
        /// -Decimal Places = OptionalLabel1Settings.DecimalPlaces      - 40               *0.0* - 0x00   *0.00* - 0x01   *0.000* - 0x02   *0.0000* - 0x03
        /// </para>
    /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        ///<value>returns the OptionalLabelSettingsType</value>
        public virtual OptionalLabelSettings OptionalLabel1Settings
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadOpt1LabelsCmd);
                return ControllerCommands.ReadOpt1LabelsCmd.ComposeObject<OptionalLabelSettings>(data);
            }
            set
            {
                ControllerCommands.WriteOpt1LabelsCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteOpt1LabelsCmd);
            }
        }

        /// <summary>
        /// Gets or Sets the labels and Settings for option 2.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -PopupTitle = OptionalLabel2Settings.PopupTitle             – 0 – 24 chars
        /// </para>
        /// <para>
        /// -Unused Chars = Any Unused Chars in the Popup Title  – 25 – 29 chars
        /// </para>
        /// <para>
        /// -Unit Label = OptionalLabel2Settings.UnitLabel              – 30 – 39 chars
        /// </para>
        /// <para>
        /// -Decimal Places = OptionalLabel2Settings.DecimalPlaces      - 40               *0.0* - 0x00   *0.00* - 0x01   *0.000* - 0x02   *0.0000* - 0x03
        /// </para>
    /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        ///<value>returns the OptionalLabelSettingsType</value>
        public virtual OptionalLabelSettings OptionalLabel2Settings
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadOpt2LabelsCmd);
                return ControllerCommands.ReadOpt2LabelsCmd.ComposeObject<OptionalLabelSettings>(data);
            }
            set
            {
                ControllerCommands.WriteOpt2LabelsCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteOpt2LabelsCmd);
            }
        }

        /// <summary>
        /// Gets or Sets the labels and Settings for option 3.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -PopupTitle = OptionalLabel3Settings.PopupTitle             – 0 – 24 chars 
        /// </para>
        /// <para>
        /// -Unused Chars = Any Unused Chars in the Popup Title  – 25 – 29 chars
        /// </para>
        /// <para>
        /// -Unit Label = OptionalLabel3Settings.UnitLabel              – 30 – 39 chars
        /// </para>
        /// <para>
        /// -Decimal Places = OptionalLabel3Settings.DecimalPlaces      - 40               *0.0* - 0x00   *0.00* - 0x01   *0.000* - 0x02   *0.0000* - 0x03
        /// </para>
    /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        ///<value>returns the OptionalLabelSettingsType</value>
        public virtual OptionalLabelSettings OptionalLabel3Settings
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadOpt3LabelsCmd);
                return ControllerCommands.ReadOpt3LabelsCmd.ComposeObject<OptionalLabelSettings>(data);
            }
            set
            {
                ControllerCommands.WriteOpt3LabelsCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteOpt3LabelsCmd);
            }
        }

        /// <summary>
        /// Gets or sets the current Auto-Shift-Table Rotation.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -Week      – 0 – Legacy
        /// </para>
        /// <para>
        /// -Rotation  – 1 – Legacy
        /// </para>
        /// </remarks>
        /// <exception cref="ControllerException">Thrown when the data size is not correct.</exception>
        public virtual AutoShiftCurrentRotation AutoShiftCurrentRotation
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadCurrentAutoShiftCmd);
                return ControllerCommands.ReadCurrentAutoShiftCmd.ComposeObject<AutoShiftCurrentRotation>(data);
            }
            set
            {
                ControllerCommands.WriteCurrentAutoShiftCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteCurrentAutoShiftCmd);
            }
        }

        /// <summary>
        /// Write the Sensor Gain Configuration.
        /// </summary>
        /// <param name="address">Device address.</param>
        /// <param name="configuration"></param>
        /// <remarks>
        /// <para>
        /// -WritegainCmdBuffer = Sensor Analog Gain         - 0
        /// </para>
        /// <para>
        /// -WritegainCmdBuffer = Percent Of Max Light       - 1
        /// </para>
        /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual void WriteSensorGainConfig(byte address, SensorGainConfig configuration)
        {
            ControllerCommands.WriteSensorGainConfigCmd.ComposeCommandBuffer(configuration);
            // Byte 1 is set after ComposeCommandBuffer, so the address overwrites whatever the
            // composed configuration put in that position.
            ControllerCommands.WriteSensorGainConfigCmd.CommandBuffer[1] = address;
            ExecuteCommand(ControllerCommands.WriteSensorGainConfigCmd);
        }

        /// <summary>
        /// Writes the data into the systems Auto -Shift Tables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -AutoShift Array[] of Data -> AutoShift Table  - 0
        /// </para>
        /// <para>
        /// -AutoShift Position        -> Run Positiom      - 1
        /// </para>
        /// <para>
        /// -AutoShift Rotation        -> Current Rotation  - 2
        /// </para>
        /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual void WriteAutoShiftData(AutoShiftData value)
        {
            ControllerCommands.WriteAutoShiftDataCmd.ComposeCommandBuffer(value);
            ExecuteCommand(ControllerCommands.WriteAutoShiftDataCmd);
        }

        /// <summary>
        /// Gets the data inside of the systems Auto-Shift Tables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -AutoShift Array[] of Data -> AutoShift Table  - 0
        /// </para>
        /// <para>
        /// -AutoShift Position        -> Run Positiom      - 1
        /// </para>
        /// <para>
        /// -AutoShift Rotation        -> Current Rotation  - 2
        /// </para>
        /// </remarks>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual AutoShiftData ReadAutoShiftData()
        {
            var data = GetByteStreamData(ControllerCommands.ReadAutoShiftDataCmd);
            return ControllerCommands.ReadAutoShiftDataCmd.ComposeObject<AutoShiftData>(data);
        }

        /// <summary>
        /// Gets or sets the Run Indexes.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Year       - 0
        /// </para>
        /// <para>
        /// Month      - 1
        /// </para>
        /// <para>
        /// ShiftIndex - 2
        /// </para>
        /// <para>
        /// RunIndex   - 3
        /// </para>
        /// </remarks>
        ///<exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual RunIndexes RunIndexes
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadRunIndexesCmd);
                return ControllerCommands.ReadRunIndexesCmd.ComposeObject<RunIndexes>(data);
            }
            set
            {
                ControllerCommands.WriteRunIndexesCmd.ComposeCommandBuffer(value);
                ExecuteCommand(ControllerCommands.WriteRunIndexesCmd);
            }
        }

        /// <summary>
        /// Gets all data from the controllers primary Information stack.
        /// </summary>
        /// <returns></returns>
        public virtual IList<ControllerRun> GetAllPrimaryRuns()
        {
            // Reads runs one at a time until the controller returns an invalid run. Each read
            // takes one run off the primary stack, so a second call returns only runs added since.
            var runs = new List<ControllerRun>();
            ControllerRun run;
            do
            {
                run = GetNextPrimaryRun();
                if (run != null)
                {
                    runs.Add(run);
                }
            }
            while (run != null);

            return runs;
        }

        /// <summary>
        /// Gets the next run from the controllers primary Information stack.
        /// </summary>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual ControllerRun GetNextPrimaryRun()
        {
            Log.Debug("Read controller run data.");
            var data = GetByteStreamData(ControllerCommands.ReadShiftReportPrimaryCmd);

            var run = ControllerCommands.ReadShiftReportPrimaryCmd.ComposeObject<ControllerRun>(data);
            // An invalid run is the end-of-stack marker and becomes null, which ends the loop in
            // GetAllPrimaryRuns.
            return !run.IsValid ? null : run;
        }

        /// <summary>
        /// Reset the controller settings back to factory settings.
        /// </summary>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual void ResetToFactoryDefaults()
        {
            Log.Debug("Reset controller to factory defaults.");
            ExecuteCommand(ControllerCommands.ResetFactoryDefaultsCmd);
        }

        /// <summary>
        /// Select the product the controller will monitors.
        /// </summary>
        /// <param name="activeProductArgs"></param>
        /// <remarks>
        /// <para>
        /// -ProductId                     "[R]   -0"
        /// </para>
        /// <para>
        /// -ProductName                   "[R]   -1"
        /// </para>
        /// <para>
        /// -TargetConstituent             "[R]   -2"
        /// </para>
        /// <para>
        /// -NominalConstituent            "[R]   -3"
        /// </para>
        /// <para>
        /// -CalDataNoConstituent          "[R]   -4"
        /// </para>
        /// <para>
        /// -EqnFactor                     "[R]   -5"
        /// </para>
        /// <para>
        /// -CalcType                      "[R]   -6"
        /// </para>
        /// <para>
        /// -SPLow                         "[R]   -7"
        /// </para>
        /// <para>
        /// -SPTarget                      "[R]   -8"
        /// </para>
        /// <para>
        /// -SPHigh                        "[R]   -9"
        /// </para>
        /// <para>
        /// -AlarmLowLow                   "[R]   -10"
        /// </para>
        /// <para>
        /// -AlarmLow                      "[R]   -11"
        /// </para>
        /// <para>
        /// -AlarmHigh                     "[R]   -12"
        /// </para>
        /// <para>
        /// -AlarmHighHigh                 "[R]   -13"
        /// </para>
        /// <para>
        /// -UseClipDefaults               "[R]   -14"
        /// </para>
        /// <para>
        /// -ClipLevel                     "[R]   -15"
        /// </para>
        /// <para>
        /// -ConstituentScalingFactor      "[R]   -16"
        /// </para>
        /// <para>
        /// -LabelId                       "[R]   -17"
        /// </para>
        /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual void SetActiveProduct(ActiveProductArgs activeProductArgs)
        {
            Log.Debug("Write actively running product data.");
            ControllerCommands.WriteActiveProductCmd.ComposeCommandBuffer(activeProductArgs);
            ExecuteCommand(ControllerCommands.WriteActiveProductCmd);
        }

        /// <summary>
        /// Gets the data from the currently active product that the controller is using.
        /// </summary>
        /// <remarks>
        /// <para>
        /// -ProductId                     "[R]   -0"
        /// </para>
        /// <para>
        /// -ProductName                   "[R]   -1"
        /// </para>
        /// <para>
        /// -TargetConstituent             "[R]   -2"
        /// </para>
        /// <para>
        /// -NominalConstituent            "[R]   -3"
        /// </para>
        /// <para>
        /// -CalDataNoConstituent          "[R]   -4"
        /// </para>
        /// <para>
        /// -EqnFactor                     "[R]   -5"
        /// </para>
        /// <para>
        /// -CalcType                      "[R]   -6"
        /// </para>
        /// <para>
        /// -SPLow                         "[R]   -7"
        /// </para>
        /// <para>
        /// -SPTarget                      "[R]   -8"
        /// </para>
        /// <para>
        /// -SPHigh                        "[R]   -9"
        /// </para>
        /// <para>
        /// -AlarmLowLow                   "[R]   -10"
        /// </para>
        /// <para>
        /// -AlarmLow                      "[R]   -11"
        /// </para>
        /// <para>
        /// -AlarmHigh                     "[R]   -12"
        /// </para>
        /// <para>
        /// -AlarmHighHigh                 "[R]   -13"
        /// </para>
        /// <para>
        /// -UseClipDefaults               "[R]   -14"
        /// </para>
        /// <para>
        /// -ClipLevel                     "[R]   -15"
        /// </para>
        /// <para>
        /// -ConstituentScalingFactor      "[R]   -16"
        /// </para>
        /// <para>
        /// -LabelId                       "[R]   -17"
        /// </para>
        /// </remarks>
        ///<exception cref="ControllerException"> when coms and conversions to .Net types fails</exception>
        public virtual ActiveProductArgs GetActiveProduct()
        {
            Log.Debug("Read actively running product data.");
            var data = GetByteStreamData(ControllerCommands.ReadActiveProductCmd);
            return ControllerCommands.ReadActiveProductCmd.ComposeObject<ActiveProductArgs>(data);
        }

        /// <summary>
        /// Gets the count of each alarm type.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual AlarmEventsCollection ReadAlarms()
        {
            Log.Debug("Read alarms.");
            var data = GetByteStreamData(ControllerCommands.ReadAlarmEventsCmd);
            return ControllerCommands.ReadAlarmEventsCmd.ComposeObject<AlarmEventsCollection>(data);
        }

        /// <summary>
        /// Gets the SPC Data for the last run.
        /// </summary>
        /// <remarks>
        /// 
        /// <para>
        /// Retrieves an array of constituent averages, averages for each sensor.  
        /// The values in this array are the results of NIR spectral calculations that occurred during a run.  These values
        /// will not be written to the result log until a completion status message is received.  
        /// </para>
        /// 
        /// <para> The averaged data in this array is a result of the calculations occurring in the NIR controller.  
        /// </para>
        /// <para>
        /// -Constituent 1 Average = NIR constituent data average          Constituent 1 Average = GetSPC[0].Item[1]
        /// </para>
        /// <para>
        /// -Constituent 2 Average = NIR constituent data average          Constituent 2 Average = GetSPC[0].Item[2]
        /// </para>
        /// <para>
        /// -Constituent 3 Average = NIR constituent data average          Constituent 3 Average = GetSPC[0].Item[3]
        /// </para>
        /// <para>
        /// -Constituent 4 Average = NIR constituent data average          Constituent 4 Average = GetSPC[0].Item[4]
        /// </para>
        /// 
        /// <para>
        /// Note - Moisture Averages are returned as Constituent 1 Average.
        /// </para>
        /// 
        /// <para>
        /// -Opt 1 Average = SPC opt data average from controller          Opt 1 Average = GetSPC[1] - GetSPC[4]
        /// </para>
        /// <para>
        /// -Opt 2 Average = SPC opt data average from controller          Opt 2 Average = GetSPC[2] - GetSPC[5]
        /// </para>
        /// <para>
        /// -Opt 3 Average = SPC opt data average from controller          Opt 3 Average = GetSPC[3] - GetSPC[6]
        /// </para>
        /// <para>
        /// -Tons = consumed tons (field 1)                                Tons = GetSPC[7]
        /// </para>
        /// 
        /// <para>
        /// <para>
        ///  Note: The Opt field returns depend upon the controler SW. The Avaliable options can be seens in the SPC documents and the IoSetup page to verify the returned data.</para>
        ///  </para>
        /// </remarks>
        [Obsolete("Use GetSpcActualData")]
        public virtual SpcData GetSpcData()
        {
            Log.Debug("Read SPC data.");
            var data = GetByteStreamData(ControllerCommands.ReadSpcDataCmd);
            return ControllerCommands.ReadSpcDataCmd.ComposeObject<SpcData>(data);
        }

        /// <summary>
        /// Gets the SPC Data for the last run.
        /// </summary>
        public virtual SpcDataActual GetSpcActualData()
        {
            Log.Debug("Read SPC actual data.");
            var data = GetByteStreamData(ControllerCommands.ReadSpcActualDataCmd);
            return ControllerCommands.ReadSpcActualDataCmd.ComposeObject<SpcDataActual>(data);
        }

        /// <summary>
        /// Gets run data about the current run (might be finished).
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual CurrentRunInfo GetCurrentRunInfo()
        {
            Log.Debug("Read current run data.");
            // Byte 1 picks the data set: 0 is the current run and 1 is the sample. The byte stays
            // set on the shared command until the next call writes it.
            ControllerCommands.ReadRunDataCmd.CommandBuffer[1] = 0;
            var data = GetByteStreamData(ControllerCommands.ReadRunDataCmd);
            return ControllerCommands.ReadRunDataCmd.ComposeObject<CurrentRunInfo>(data);
        }

        /// <summary>
        /// Gets run data about the current sample.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual CurrentRunInfo GetSampleRunInfo()
        {
            Log.Debug("Read sample run data.");
            ControllerCommands.ReadRunDataCmd.CommandBuffer[1] = 1;
            var data = GetByteStreamData(ControllerCommands.ReadRunDataCmd);
            return ControllerCommands.ReadRunDataCmd.ComposeObject<CurrentRunInfo>(data);
        }

        /// <summary>
        /// Gets labview tally data for the current run (might be finished).
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual TallyData GetCurrentTally()
        {
            Log.Debug("Read current tally data.");
            // Same selector as the run data: 0 is the current run tally and 1 is the sample tally.
            ControllerCommands.ReadTallyDataCmd.CommandBuffer[1] = 0;
            var data = GetByteStreamData(ControllerCommands.ReadTallyDataCmd);
            return ControllerCommands.ReadTallyDataCmd.ComposeObject<TallyData>(data);
        }

        /// <summary>
        /// Gets labview tally data for the current sample.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual TallyData GetSampleTally()
        {
            Log.Debug("Read sample tally data.");
            ControllerCommands.ReadTallyDataCmd.CommandBuffer[1] = 1;
            var data = GetByteStreamData(ControllerCommands.ReadTallyDataCmd);
            return ControllerCommands.ReadTallyDataCmd.ComposeObject<TallyData>(data);
        }

        /// <summary>
        /// Gets sensor data from a specific address.
        /// </summary>
        /// <param name="address">Device address.</param>
        /// <param name="avgCycleCount"></param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual SensorReading ReadSensorAt(byte address, byte avgCycleCount = 1)
        {
            Log.Debug("Read sensor readings at address 0x{0:X2}", address);
            var cmd = ControllerCommands.ReadSensorAtCmd;
            // Byte 1 is the sensor address and byte 2 is how many cycles to average. Both are
            // written into the shared command buffer before each send.
            cmd.CommandBuffer[1] = address;
            cmd.CommandBuffer[2] = avgCycleCount;
            var streamData = GetByteStreamData(cmd);
            var sensorReading = cmd.ComposeObject<SensorReading>(streamData);
            // The reply does not carry the address, so it is copied in from the request.
            sensorReading.Rs485Address = address;
            return sensorReading;
        }

        /// <summary>
        /// Gets a sensor config configuration from a specific address.
        /// </summary>
        /// <param name="address">Sensor address</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual SensorConfiguration ReadSensorConfigAt(byte address)
        {
            Log.Debug("Read sensor configuration at address 0x{0:X2}", address);
            ControllerCommands.ReadSensorConfigAtCmd.CommandBuffer[1] = address;
            var data = GetByteStreamData(ControllerCommands.ReadSensorConfigAtCmd);
            var config = ControllerCommands.ReadSensorConfigAtCmd.ComposeObject<SensorConfiguration>(data);
            config.Rs485Address = address;
            return config;
        }

        /// <summary>
        /// Gets product data for a specific index.
        /// </summary>
        /// <param name="index">Product index</param>
        /// <returns><see cref="ProductData"/></returns>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual ProductData ReadProductAt(byte index)
        {
            // The index is logged in decimal even though the text shows a 0x prefix.
            Log.Debug("Read product at index 0x{0}", index);
            ControllerCommands.ReadProductAtIndexCmd.CommandBuffer[1] = index;
            var data = GetByteStreamData(ControllerCommands.ReadProductAtIndexCmd);
            var productData = ControllerCommands.ReadProductAtIndexCmd.ComposeObject<ProductData>(data);
            productData.Index = index;
            return productData;
        }

        /// <summary>
        /// Update the calibration settings on the specified analog output channel.
        /// </summary>
        /// <param name="calibrationSettings">Calibration data / settings</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void UpdateAoCalSettings(AoCalibrationSettings calibrationSettings)
        {
            Log.Debug("Write AO channel {0} calibration settings", calibrationSettings.ChannelNo);
            ControllerCommands.WriteAoCalSettingsCmd.ComposeCommandBuffer(calibrationSettings);
            ExecuteCommand(ControllerCommands.WriteAoCalSettingsCmd);
        }

        /// <summary>
        /// Update product data for a specified index.
        /// </summary>
        /// <param name="index">Product index</param>
        /// <param name="productData">Product data</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void UpdateProductAt(byte index, ProductData productData)
        {
            Log.Debug("Write product settings at index {0}", index);
            ControllerCommands.UpdateProductAtIndexCmd.ComposeCommandBuffer(productData);
            // As with the sensor gain write, the index goes into byte 1 after composing,
            // overwriting that byte.
            ControllerCommands.UpdateProductAtIndexCmd.CommandBuffer[1] = index;
            ExecuteCommand(ControllerCommands.UpdateProductAtIndexCmd);
        }

        /// <summary>
        /// Start online measurements.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void StartOnlineMeasurement()
        {
            ExecuteCommand(ControllerCommands.StartOnlineMeasurementCmd);
        }

        /// <summary>
        /// Stop online measurements.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void StopOnlineMeasurement()
        {
            ExecuteCommand(ControllerCommands.StopOnlineMeasurementCmd);
        }

        /// <summary>
        /// Reset lamp hour meter for the given device address.
        /// </summary>
        /// <param name="address">Device address</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void ResetLampHourMeter(byte address)
        {
            ControllerCommands.ClearLampHourMeterCmd.CommandBuffer[1] = address;
            ExecuteCommand(ControllerCommands.ClearLampHourMeterCmd);
        }

        /// <summary>
        /// Clear communication counters.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void ClearCommCounters()
        {
            ExecuteCommand(ControllerCommands.ClearCommCountersCmd);
        }

        /// <summary>
        /// Clear alarms.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void ClearErrors()
        {
            ExecuteCommand(ControllerCommands.ClearErrorsCmd);
        }

        /// <summary>
        /// Clear Sample Tally.
        /// </summary>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void ClearSampleTally()
        {
            ExecuteCommand(ControllerCommands.ClearSampleTallyCmd);
        }

        /// <summary>
        /// Update the NIR controller firmware.
        /// </summary>
        /// <param name="data">Contains firmware and signatures.</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void UpdateFirmware(UpdateFirmwareArgs data)
        {
            ControllerCommands.WriteUpdateFirmwareCmd.ComposeCommandBuffer(data);
            ExecuteCommand(ControllerCommands.WriteUpdateFirmwareCmd);
        }

        /// <summary>
        /// Manually set the analog output test value for the specified channel.
        /// </summary>
        /// <param name="channelNo">Device channel</param>
        /// <param name="value">Output value [4-20]</param>
        /// <param name="calibrateMode">enter calibrate mode</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void SetAnalogOutput(byte channelNo, double value, bool calibrateMode = false)
        {
            Log.Debug("Write analog output channel {0} to value {1}", channelNo, value);
            ControllerCommands.SetAnalogOutputCmd.CommandBuffer[1] = channelNo;
            //Limit 4-20
            if (value < 4) { value = 4; }
            if (value > 20) { value = 20; }

            // The value is in mA and is sent in tenths; 12.5 mA becomes 125. After clamping, the
            // byte is 40 to 200, so it always fits in a byte, and Convert.ToByte rounds any finer
            // fraction.
            ControllerCommands.SetAnalogOutputCmd.CommandBuffer[2] = Convert.ToByte(value * 10);
            // Firmware up to 1.30 takes a 3-byte request with no calibrate byte.
            if (ControllerCommands.SetAnalogOutputCmd.SendBytesCount > 3)
            {
                // Byte 3 is written on each call, so a calibrate flag from an earlier call is
                // never carried over.
                ControllerCommands.SetAnalogOutputCmd.CommandBuffer[3] = (byte)(calibrateMode ? 1 : 0);
            }
            ExecuteCommand(ControllerCommands.SetAnalogOutputCmd);
        }

        /// <summary>
        /// Sets the active product index i.e. the active product.
        /// </summary>
        /// <param name="productIndex">Product index</param>
        /// <exception cref="ControllerException">when coms and conversions to .Net types fails</exception>
        public virtual void SetActiveProductTo(byte productIndex)
        {
            ControllerCommands.WriteActiveProductOiCmd.CommandBuffer[1] = productIndex;
            ExecuteCommand(ControllerCommands.WriteActiveProductOiCmd);
        }

        /// <summary>
        /// Tests the large payload command - get large payload
        /// </summary>
        /// <returns></returns>
        public virtual LargePayload TestLargePayload()
        {
            Log.Debug("Read large payload data.");
            var data = GetByteStreamData(ControllerCommands.ReadLargePayloadCmd);
            return ControllerCommands.ReadLargePayloadCmd.ComposeObject<LargePayload>(data);
        }
    }
}
