/*
 * Every device-level operation callers run against an NIR controller: connection settings, clock,
 * system variables, label, product and sensor settings, runs, tallies, SPC data, alarms,
 * measurement start and stop, resets and firmware updates. DeviceType tells a networked controller
 * from a simulated one.
 */
using NLog;
using System;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Controller.Properties;

namespace BelteTix.NIR.Controller
{
	public interface INirControllerContext
	{
		/// <summary>
		/// Replaces the host name and TCP/IP timeout used for later calls.
		/// </summary>
		void UpdateConnection(string hostName, int tcpipTimeout);

		DeviceType DeviceType { get; }

		ControllerVersion Version { get; }

		Opto22States DioStatus { get; set; }

		IpAddressInfo IpAddressInfo { get; set; }

		void WriteSystemVariables(SystemVariables systemVariables);

		SystemVariables ReadSystemVariables();

		DateTime ControllerClock { get; set; }

		OptionalLabelSettings OptionalLabel1Settings { get; set; }

		OptionalLabelSettings OptionalLabel2Settings { get; set; }

		OptionalLabelSettings OptionalLabel3Settings { get; set; }

		RunIndexes RunIndexes { get; set; }

		void WriteSensorGainConfig(byte address, SensorGainConfig configuration);
		
		void WriteAutoShiftData(AutoShiftData autoShiftData);

		AutoShiftData ReadAutoShiftData();

		AutoShiftCurrentRotation AutoShiftCurrentRotation { get; set; }
		
		AlarmEventsCollection ReadAlarms();

		/// <summary>
		/// Marked Obsolete in favour of GetSpcActualData, so any caller compiles with a warning.
		/// </summary>
		[Obsolete("Use GetSpcActualData")]
		SpcData GetSpcData();

		SpcDataActual GetSpcActualData();

		CurrentRunInfo GetCurrentRunInfo();
		
		CurrentRunInfo GetSampleRunInfo();
		
		TallyData GetCurrentTally();

		TallyData GetSampleTally();

		/// <summary>
		/// The address selects the sensor, and avgCycleCount defaults to 1 when omitted.
		/// </summary>
		SensorReading ReadSensorAt(byte address, byte avgCycleCount = 1);

		SensorConfiguration ReadSensorConfigAt(byte address);

		ProductData ReadProductAt(byte index);

		void UpdateAoCalSettings(AoCalibrationSettings calibrationSettings);

		void UpdateProductAt(byte index, ProductData productData);

		bool TestConnection();

		/// <summary>
		/// Returns every primary run in one list, whereas GetNextPrimaryRun returns a single run
		/// per call.
		/// </summary>
		System.Collections.Generic.IList<ControllerRun> GetAllPrimaryRuns();

		ControllerRun GetNextPrimaryRun();

		void StartOnlineMeasurement();

		void StopOnlineMeasurement();
		
		void ResetLampHourMeter(byte address);

		void ClearCommCounters();

		void ClearErrors();

		void ClearSampleTally();

		void ResetToFactoryDefaults();

		void SetActiveProduct(ActiveProductArgs activeProductArgs);

		ActiveProductArgs GetActiveProduct();

		void UpdateFirmware(UpdateFirmwareArgs data);

        /// <summary>
        /// When calibrateMode is omitted it defaults to false.
        /// </summary>
        void SetAnalogOutput(byte channelNo, double value, bool calibrateMode = false);

        void SetActiveProductTo(byte productIndex);

        LargePayload TestLargePayload();
    }
}
