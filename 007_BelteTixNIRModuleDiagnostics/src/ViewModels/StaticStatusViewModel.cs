/*
 * Backs the sensor information flyout by copying a SensorConfiguration into bindable properties.
 * StaticSummaryViewModel hands over the configuration and an extended-data flag as flyout
 * parameters under the two key constants; OnOpening reads them, fixes the flyout's position and
 * header, and passes them to UpdateSensorConfigControls. Version and calibration date are filled
 * whenever a configuration is present, the remaining fields only when extended data is supported.
 */
using System;
using BelteTix.FlyoutManager;
using BelteTix.FlyoutManager.Models;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleDiagnostics.Views;

namespace BelteTix.NIR.ModuleDiagnostics.ViewModels
{
    public class StaticStatusViewModel : FlyoutBase
    {
        /// <summary>
        /// These keys must match the ones OpenSensorDetailsView in StaticSummaryViewModel uses when
        /// it adds the parameters.
        /// </summary>
        public const string SupportsExtendedData = "SupportsExtendedData";
        public const string SensorConfig = "SensorConfig";

        private SensorReading _reading;
        private string _version;
        private DateTime _calibrationDate;
        private DateTime _mfgDate;
        private string _modelNo;
        private string _serialNo;
        private string _cellSerialNo;
        private char _mechRev;
        private string _processPcbaRev;
        private string _powerPcbaRev;
        private int _filterA;
        private int _filterB;
        private int _filterC;
        private int _filterD;
        private bool _isExtendedDataAvailable;
        private int _extTempMin;
        private int _extTempMax;

        public bool IsExtendedDataAvailable
        {
            get => _isExtendedDataAvailable;
            set => SetProperty(ref _isExtendedDataAvailable, value);
        }
        public DateTime MfgDate
        {
            get => _mfgDate;
            set => SetProperty(ref _mfgDate, value);
        }
        public DateTime CalibrationDate
        {
            get => _calibrationDate;
            set => SetProperty(ref _calibrationDate, value);
        }
        public string ModelNo
        {
            get => _modelNo;
            set => SetProperty(ref _modelNo, value);
        }
        public string SerialNo
        {
            get => _serialNo;
            set => SetProperty(ref _serialNo, value);
        }
        public string CellSerialNo
        {
            get => _cellSerialNo;
            set => SetProperty(ref _cellSerialNo, value);
        }
        public char MechRev
        {
            get => _mechRev;
            set => SetProperty(ref _mechRev, value);
        }
        public string ProcessPcbaRev
        {
            get => _processPcbaRev;
            set => SetProperty(ref _processPcbaRev, value);
        }
        public string PowerPcbaRev
        {
            get => _powerPcbaRev;
            set => SetProperty(ref _powerPcbaRev, value);
        }
        public int FilterA
        {
            get => _filterA;
            set => SetProperty(ref _filterA, value);
        }
        public int FilterB
        {
            get => _filterB;
            set => SetProperty(ref _filterB, value);
        }
        public int FilterC
        {
            get => _filterC;
            set => SetProperty(ref _filterC, value);
        }
        public int FilterD
        {
            get => _filterD;
            set => SetProperty(ref _filterD, value);
        }
        public int ExtTempMin
        {
            get => _extTempMin;
            set => SetProperty(ref _extTempMin, value);
        }
        public int ExtTempMax
        {
            get => _extTempMax;
            set => SetProperty(ref _extTempMax, value);
        }

        public SensorReading Reading
        {
            get { return _reading; }
            set { SetProperty(ref _reading, value); }
        }

        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }
        protected override void OnOpening(FlyoutParameters flyoutParameters)
        {
            Position = FlyoutPosition.Right;
            IsModal = false;
            IsPinned = false;
            Header = "Sensor Information";
            // Convert.ToBoolean turns a null parameter value into false, which limits the display
            // to version and calibration date.
            IsExtendedDataAvailable = Convert.ToBoolean(flyoutParameters[SupportsExtendedData]);
            // The as cast yields null for a null or non-SensorConfiguration value, and
            // UpdateSensorConfigControls then changes nothing; StaticSummaryViewModel passes null
            // until its first read has completed.
            var sensorConfig = flyoutParameters[SensorConfig] as SensorConfiguration;
            UpdateSensorConfigControls(sensorConfig, IsExtendedDataAvailable);
            base.OnOpening(flyoutParameters);
        }

        /// <summary>
        /// Copies configuration values into the bound properties; with a null configuration every
        /// property keeps its current value.
        /// </summary>
        private void UpdateSensorConfigControls(SensorConfiguration sensorConfig, bool isExtendedData)
        {
            if (sensorConfig == null)
            {
                return;
            }
            
            // The 00 format pads the minor version to two digits: major 1 with minor 5 gives
            // v1.05, with minor 12 gives v1.12.
            Version = $"v{sensorConfig.VersionMajor}.{sensorConfig.VersionMinor:00}";
            CalibrationDate = sensorConfig.CalibrationDate;

            // When isExtendedData is false none of the properties below are assigned, so they keep
            // their default or earlier values.
            if (isExtendedData)
            {
                MfgDate = sensorConfig.ManufactureDate;
                // Board versions are shown as their text with a v prefix, e.g. 3 becomes v3.
                PowerPcbaRev = $"v{sensorConfig.PcbPowerVersion}";
                ProcessPcbaRev = $"v{sensorConfig.PcbProcessorVersion}";
                // For a numeric MechBuildVersion, Convert.ToChar gives the character with that
                // code, e.g. 65 becomes 'A'; a numeric value outside the char range throws
                // OverflowException.
                MechRev = Convert.ToChar(sensorConfig.MechBuildVersion);
                FilterA = sensorConfig.FreqFilterPositionA;
                FilterB = sensorConfig.FreqFilterPositionB;
                FilterC = sensorConfig.FreqFilterPositionC;
                FilterD = sensorConfig.FreqFilterPositionD;
                ExtTempMin = sensorConfig.ExtTempMin;
                ExtTempMax = sensorConfig.ExtTempMax;
                CellSerialNo = sensorConfig.SerialNoIrCell;
                SerialNo = sensorConfig.SerialNoSensor;
                ModelNo = sensorConfig.SerialModelNo;
            }
        }
    }
}
