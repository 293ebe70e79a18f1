/*
 * Simulates a NIR controller for demos by serving controller data from an ExcelData store opened
 * on a file and adding random variation. Most getters resolve a value from the store on first use,
 * cache it in a field and return that same object afterwards; setters and write methods replace
 * the cache and save back at a fixed index. Reads of SPC, tally and sensor data first bump shared
 * simulated communication counters. They then jitter temperature, bins or scaled values and count
 * process alarms against the active product's setpoints. Callers receive the cached instances
 * themselves, so changes made to them persist between reads.
 */
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Connection = BelteTix.NIR.Controller.Connection;
using IPAddress = System.Net.IPAddress;

namespace BelteTix.NIR.DemoController
{
    public class NirDemoContext : INirControllerContext
    {
        /// <summary>
        /// Readonly and assigned by no constructor, so it keeps the int default of 0; every SPC and
        /// alarm read that passes it uses index 0, the same index GenerateRandomAlarmEvent saves
        /// to.
        /// </summary>
        private readonly int sensorAddress;
        private readonly ExcelData _excelData;
        private SystemVariables _systemVariables;
        private OptionalLabelSettings _optionalLabel1Settings;
        private OptionalLabelSettings _optionalLabel2Settings;
        private OptionalLabelSettings _optionalLabel3Settings;
        private ActiveProductArgs _activeProductArgs;

        private ControllerVersion _controllerVersion;
        private TallyData _currentTally;
        private TallyData _sampleTally;
        private bool _isOnline;
        private CurrentRunInfo _currentRunInfo;
        private CurrentRunInfo _sampleRunInfo;
        private IpAddressInfo _ipAddressInfo;
        private IPAddress _gateway;
        private IPAddress _netMask;
        private IPAddress _controllerIp;
        private SpcData _spcData;
        private SpcDataActual _spcDataActual;
        private Opto22States _dioStatus;
        private RunIndexes _runIndexes;
        private AutoShiftData _autoShiftData;
        private AutoShiftCurrentRotation _autoShiftCurrentRotation;

        /// <summary>
        /// Baseline temperatures captured when each data object is first resolved; every read
        /// jitters around these rather than around the previous jittered value, so the temperature
        /// cannot drift.
        /// </summary>
        private double _originalSpcTemp;
        private double _originalSpcActualTemp;
        private double _originalSampleTallyTemp;
        private double _originalTallyTemp;
        /// <summary>
        /// Simulated link statistics shared by every read that calls UpdateCommCounters; each
        /// ushort wraps back to 0 after 65535 in the default unchecked context.
        /// </summary>
        private ushort _goodMsgCount;
        private ushort _crcMsgCount;
        private ushort _sentMsgCount;
        private ushort _invalidMsgLengthCount;
        private ushort _timeoutCounter;
        private uint _lampHourMeter;
        /// <summary>
        /// Shared direction flag for the location sweep in GetSpcActualData: true moves locations
        /// up, false moves them down.
        /// </summary>
        private bool _isLocationAdd;
        /// <summary>
        /// Per-address and per-index caches, so repeated reads of one sensor return the same
        /// instance.
        /// </summary>
        private readonly Dictionary<int, SensorConfiguration> _sensorConfigs = new Dictionary<int, SensorConfiguration>();
        private readonly Dictionary<int, SensorReading> _sensorReadings = new Dictionary<int, SensorReading>();
        private readonly Dictionary<int, ProductData> _productDatas = new Dictionary<int, ProductData>();
        /// <summary>
        /// Alarm events are always placed in slot 0 of this collection.
        /// </summary>
        private readonly AlarmEventsCollection _alarmsCollection = new AlarmEventsCollection();

        private readonly Random _random = new Random();



        /// <summary>
        /// Initialised once, at construction, to the local time then; it does not advance by
        /// itself.
        /// </summary>
        public virtual DateTime ControllerClock { get; set; } = DateTime.Now;

        /// <summary>
        /// Each instance opens its own ExcelData over the given file; nothing is resolved from it
        /// until a getter first needs a value.
        /// </summary>
        public NirDemoContext(string filename)
        {
            _excelData = new ExcelData(filename);
            Console.WriteLine("***  NEW INSTANCE CREATED  ******");
        }

        /// <summary>
        /// Host and timeout are ignored; there is no connection to update.
        /// </summary>
        public void UpdateConnection(string hostName, int tcpipTimeout)
        {
        }

        public DeviceType DeviceType => DeviceType.FakeNir;


        public virtual ControllerVersion Version
        {
            get
            {
                // Resolved once; UpdateFirmware later changes MinorVersion on this cached object
                // only, without saving it.
                _controllerVersion = _controllerVersion ?? _excelData.Resolve<ControllerVersion>();
                return _controllerVersion;
            }
        }


        public virtual Opto22States DioStatus
        {
            get
            {
                _dioStatus = _dioStatus ?? _excelData.Resolve<Opto22States>();
                return _dioStatus;
            }
            set
            {
                _dioStatus = value;
                // Saved back at index 0 as well as cached.
                _excelData.Save(_dioStatus, 0);
            }
        }

        public virtual IpAddressInfo IpAddressInfo
        {
            get
            {
                _ipAddressInfo = _ipAddressInfo ?? _excelData.Resolve<IpAddressInfo>();
                // The default address and mask are created on the first read and reused
                // afterwards.
                _controllerIp = _controllerIp ?? new IPAddress(new byte[] { 192, 168, 0, 12 });
                _netMask = _netMask ?? new IPAddress(new byte[] { 255, 255, 255, 0 });
                // A value with an IP address is returned as it stands. The sheet yields none (an
                // IPAddress has no default constructor), so the default IP, net mask and gateway
                // fields are applied then.
                if (_ipAddressInfo.IpAddress != null)
                {
                    return _ipAddressInfo;
                }
                // _ipAddressInfo is already non-null here, so this keeps the cached value; the
                // defaults are then copied in, with Gateway taking _gateway as it stands.
                _ipAddressInfo = _ipAddressInfo
                                 ?? _excelData.Resolve<IpAddressInfo>();
                _ipAddressInfo.IpAddress = _controllerIp;
                _ipAddressInfo.NetMask = _netMask;
                _ipAddressInfo.Gateway = _gateway;
                return _ipAddressInfo;
            }
            // The setter only caches and does not save, unlike the other setters in this class.
            set => _ipAddressInfo = value;
        }

        public virtual Connection Connection { get; }

        /// <summary>
        /// Blocks the caller for one second before caching and saving at index 0.
        /// </summary>
        public virtual void WriteSystemVariables(SystemVariables systemVariables)
        {
            Thread.Sleep(1000);
            _systemVariables = systemVariables;
            _excelData.Save(_systemVariables, 0);
        }

        public virtual SystemVariables ReadSystemVariables()
        {
            try
            {
                _systemVariables = _systemVariables ?? _excelData.Resolve<SystemVariables>();
                // Next(0, 100) yields 0 to 99, so values 0 to 39 give a 40 percent chance per read
                // of a new random alarm.
                if (_random.Next(0, 100) < 40)
                {
                    GenerateRandomAlarmEvent();
                }
                return _systemVariables;
            }
            catch (Exception)
            {
                return new SystemVariables();
            }
        }
        /// <summary>
        /// Needs _systemVariables to be non-null, since it sets the alarm flag on it;
        /// ReadSystemVariables resolves it before calling.
        /// </summary>
        private void GenerateRandomAlarmEvent()
        {
            // The upper bound of Next is exclusive, so DeviceId is 0 to 14 and AlarmType is cast
            // from 1 to 18.
            var alarmEvent = new AlarmEvent
            {
                Timestamp = DateTime.Now,
                Value = _random.NextDouble() * 100,
                DeviceId = (byte)_random.Next(0, 15),
                IsActive = true,
                AlarmType = (AlarmType)_random.Next(1, 19)
            };

            switch (alarmEvent.AlarmType)
            {
                // Two types get values in set ranges: brownout 510 to 699 and high sensor
                // temperature 35 to 48; other types keep the 0 to 100 value drawn above.
                case AlarmType.BrownoutFlag:
                    alarmEvent.Value = _random.Next(510, 700);
                    break;
                case AlarmType.HighSensorTempFlag:
                    alarmEvent.Value = _random.Next(35, 49);
                    break;
                default:
                    break;
            }

            // Overwrites slot 0 and saves at index 0, where ReadAlarms reads it back because
            // sensorAddress is 0.
            _alarmsCollection.AlarmEvents[0] = alarmEvent;
            _excelData.Save(alarmEvent, 0);
            _systemVariables.HostStatusByte1.AlarmActive = true;
        }

        /// <summary>
        /// The three label settings map to indexes 0, 1 and 2 respectively, both when resolved and
        /// when saved.
        /// </summary>
        public virtual OptionalLabelSettings OptionalLabel1Settings
        {
            get
            {
                _optionalLabel1Settings = _optionalLabel1Settings ?? _excelData.Resolve<OptionalLabelSettings>(0);
                return _optionalLabel1Settings;
            }
            set
            {
                _optionalLabel1Settings = value;
                _excelData.Save(_optionalLabel1Settings, 0);
            }
        }

        public virtual OptionalLabelSettings OptionalLabel2Settings
        {
            get
            {
                _optionalLabel2Settings = _optionalLabel2Settings ?? _excelData.Resolve<OptionalLabelSettings>(1);
                return _optionalLabel2Settings;
            }
            set
            {
                _optionalLabel2Settings = value;
                _excelData.Save(_optionalLabel2Settings, 1);
            }
        }

        public virtual OptionalLabelSettings OptionalLabel3Settings
        {
            get
            {
                _optionalLabel3Settings = _optionalLabel3Settings ?? _excelData.Resolve<OptionalLabelSettings>(2);
                return _optionalLabel3Settings;
            }
            set
            {
                _optionalLabel3Settings = value;
                _excelData.Save(_optionalLabel3Settings, 2);
            }
        }

        public virtual RunIndexes RunIndexes
        {
            // The assignment expression caches the resolved value and returns it in one step.
            get => _runIndexes = _runIndexes ?? _excelData.Resolve<RunIndexes>();
            set
            {
                _runIndexes = value;
                _excelData.Save(_runIndexes, 0);
            }
        }

        public virtual void WriteSensorGainConfig(byte address, SensorGainConfig configuration)
        {
            Thread.Sleep(1000);
        }

        public virtual void WriteAutoShiftData(AutoShiftData value)
        {
            Thread.Sleep(1000);
            _autoShiftData = value;
            _excelData.Save(_autoShiftData, 0);
        }

        public virtual AutoShiftData ReadAutoShiftData()
        {
            _autoShiftData = _autoShiftData ?? _excelData.Resolve<AutoShiftData>();
            return _autoShiftData;
        }

        public virtual AutoShiftCurrentRotation AutoShiftCurrentRotation
        {
            get
            {
                _autoShiftCurrentRotation = _autoShiftCurrentRotation ?? _excelData.Resolve<AutoShiftCurrentRotation>();
                return _autoShiftCurrentRotation;
            }
            set
            {
                _autoShiftCurrentRotation = value;
                _excelData.Save(_autoShiftCurrentRotation, 0);
            }
        }

        /// <summary>
        /// Reads the alarm stored at sensorAddress into slot 0, then saves an empty AlarmEvent
        /// there, so each stored alarm is returned by one call only and later calls get the empty
        /// one.
        /// </summary>
        public virtual AlarmEventsCollection ReadAlarms()
        {
            var alarmEvent = _excelData.Resolve<AlarmEvent>(sensorAddress);
            _alarmsCollection.AlarmEvents[0] = alarmEvent;
            _excelData.Save(new AlarmEvent(), sensorAddress);
            return _alarmsCollection;
        }

        [Obsolete("Use GetSpcActualData")]
        public virtual SpcData GetSpcData()
        {

            // Counts a simulated message before building the reply, so the counters copied below
            // include this request.
            UpdateCommCounters();

            // The first call resolves the data and records its temperature baseline.
            if (_spcData == null)
            {
                _spcData = _excelData.Resolve<SpcData>(sensorAddress);
                _originalSpcTemp = _spcData.ProductTemp;
            }

            // The active product supplies the scale and setpoints for bin values and alarms.
            var product = ReadProductAt(GetActiveProduct().ProductIndex);

            // Next(-5, 6) gives -5 to 5, so the temperature varies by at most 0.5 around the
            // baseline.
            _spcData.ProductTemp = _originalSpcTemp + (_random.Next(-5, 6) / 10.0);
            // Points before the first EmptyMarker form the snapshot; if there is no marker,
            // IndexOf returns -1 and no point is changed.
            var snapshotSize = Array.IndexOf(_spcData.SpcDataPts, SpcData.EmptyMarker);

            for (var i = 0; i < snapshotSize; i++)
            {
                // Each bin moves by -1, 0 or +1 and is clamped to 0..99, e.g. 99 plus 1 stays 99;
                // the result is stored, so bins wander from call to call.
                var binNumber = _spcData.SpcDataPts[i] + _random.Next(-1, 2);
                if (binNumber > 99)
                {
                    binNumber = 99;
                }
                if (binNumber < 0)
                {
                    binNumber = 0;
                }
                _spcData.SpcDataPts[i] = (byte)binNumber;
                var value = CalcValueFromBinNumber(product, binNumber);
                // Overwritten on each pass, so LastValue ends as the value of the final point in
                // the snapshot.
                _spcData.LastValue = value;
            }


            // Alarm counts accumulate across calls; they are never reset by this method.
            CalcProcessAlarmsFrom(_spcData.AlarmCounts, product, _spcData.LastValue, _spcData.LopValue);

            _spcData.SentMsgCount = _sentMsgCount;
            _spcData.GoodMsgCount = _goodMsgCount;
            _spcData.CrcMsgCount = _crcMsgCount;
            _spcData.TimeoutCount = _timeoutCounter;
            _spcData.InvalidMsgLengthCount = _invalidMsgLengthCount;

            return _spcData;
        }
        public virtual SpcDataActual GetSpcActualData()
        {

            UpdateCommCounters();
            // The fraction of the M1 scaled span used as an edge band, and the step each location
            // moves per call.
            var maxLocationVariancePercent = .1;
            var maxLocationsToAdd = 3;

            if (_spcDataActual == null)
            {
                _spcDataActual = _excelData.Resolve<SpcDataActual>(sensorAddress);
                _originalSpcActualTemp = _spcDataActual.ProductTemp;
            }

            // Example: Min 0 and Max 100 give a band of 10, so values above 90 are pulled down and
            // values below 10 pushed up.
            var scaleValueRange = (_spcDataActual.ProcessValuesM1.MaxScaledValue - _spcDataActual.ProcessValuesM1.MinScaledValue) * maxLocationVariancePercent;

            var howCloseToMax = _spcDataActual.ProcessValuesM1.MaxScaledValue - scaleValueRange;
            var howCloseToMin = _spcDataActual.ProcessValuesM1.MinScaledValue + scaleValueRange;

            var product = ReadProductAt(GetActiveProduct().ProductIndex);

            // Every location up to M1's end marker steps by 3 in the shared direction; on passing
            // MaxLocation or MinLocation it is clamped there and the direction flips, also for the
            // remaining locations in this pass. E.g. 98 with a max of 100 becomes 101, then 100,
            // and later ones step down.
            for (var i = 0; i < _spcDataActual.ProcessValuesM1.IndexOfEndMarker(); i++)
            {
                if (_isLocationAdd)
                {
                    _spcDataActual.LocationData[i] += (short)maxLocationsToAdd;
                    if (_spcDataActual.LocationData[i] > _spcDataActual.MaxLocation)
                    {
                        _isLocationAdd = !_isLocationAdd;
                        _spcDataActual.LocationData[i] = _spcDataActual.MaxLocation;
                    }
                }
                else
                {
                    _spcDataActual.LocationData[i] -= (short)maxLocationsToAdd;
                    if (_spcDataActual.LocationData[i] < _spcDataActual.MinLocation)
                    {
                        _isLocationAdd = !_isLocationAdd;
                        _spcDataActual.LocationData[i] = _spcDataActual.MinLocation;
                    }
                }
            }

            _spcDataActual.ProductTemp = _originalSpcActualTemp + (_random.Next(-5, 6) / 10.0);
            // CalFilter 0 selects the M1 values and anything else selects M2; the edge band still
            // comes from M1.
            ProcessMeasuredValues processValues = (product.CalFilter == 0) ? _spcDataActual.ProcessValuesM1 : _spcDataActual.ProcessValuesM2;

            for (var i = 0; i < processValues.IndexOfEndMarker(); i++)
            {
                // Next(-20, 20) gives -20 to 19, a factor of 0.80 to 1.19 on the stored value, so
                // changes compound between calls; values in the edge band are then scaled by 1.1
                // or 0.9, e.g. 95 becomes 85.5 and 8 becomes 8.8.
                var scaledVal = processValues.ScaledData[i] * (_random.Next(-20, 20) / 100.0 + 1);
                if (scaledVal < howCloseToMin)
                {
                    scaledVal = scaledVal * (1 + maxLocationVariancePercent);
                }
                if (scaledVal > howCloseToMax)
                {
                    scaledVal = scaledVal * (1 - maxLocationVariancePercent);
                }
                processValues.LastScaledValue = scaledVal;
                processValues.ScaledData[i] = scaledVal;
            }

            // Alarms are counted from the M1 last values even when M2 was the set updated above.
            CalcProcessAlarmsFrom(_spcDataActual.AlarmCountsM1, product, _spcDataActual.ProcessValuesM1.LastScaledValue, _spcDataActual.ProcessValuesM1.LastLopValue);


            _spcDataActual.CommunicationStats.SentMsgCount = _sentMsgCount;
            _spcDataActual.CommunicationStats.GoodMsgCount = _goodMsgCount;
            _spcDataActual.CommunicationStats.CrcMsgCount = _crcMsgCount;
            _spcDataActual.CommunicationStats.TimeoutCount = _timeoutCounter;
            _spcDataActual.CommunicationStats.InvalidMsgLengthCount = _invalidMsgLengthCount;

            return _spcDataActual;
        }

        /// <summary>
        /// Sent always grows by one, then one outcome is counted from a draw of 0 to 99: 0 is an
        /// invalid length, 1 a CRC error, 2 to 4 a timeout, and 5 to 99 (95 percent) a good
        /// message.
        /// </summary>
        private void UpdateCommCounters()
        {
            _sentMsgCount++;
            var randomFailureRate = _random.Next(0, 100);
            if (randomFailureRate < 1)
            {
                _invalidMsgLengthCount++;
                return;
            }
            if (randomFailureRate < 2)
            {
                _crcMsgCount++;
                return;
            }
            if (randomFailureRate < 5)
            {
                _timeoutCounter++;
                return;
            }
            _goodMsgCount++;
        }

        /// <summary>
        /// Splits the product's scaled span into 100 bins and returns the centre of the given bin.
        /// Example: Min 0 and Max 200 give bins 2 wide, so bin 10 maps to 20 + 1 + 0 = 21.
        /// </summary>
        private static double CalcValueFromBinNumber(ProductData product, int binNumber)
        {
            var currentValueRange = (product.MaxScaledValue - product.MinScaledValue) / 100;
            return (binNumber * currentValueRange) + (currentValueRange / 2) + product.MinScaledValue;
        }

        /// <summary>
        /// The level checks form one chain, so a value adds to at most one of HighHigh, High,
        /// LowLow and Low, with HighHigh winning over High; the LOP check is separate and can add a
        /// count in the same call.
        /// </summary>
        private void CalcProcessAlarmsFrom(ProcessAlarmCounts alarmCounts, ProductData product, double currentValue, double lopValue)
        {
            if (product.EnableHighHighAlarm && currentValue > product.HighHighSetpoint)
            {
                alarmCounts.HighHighCount++;
            }
            else if (product.EnableHighAlarm && currentValue > product.HighSetpoint)
            {
                alarmCounts.HighCount++;
            }
            else if (product.EnableLowLowAlarm && currentValue < product.LowLowSetpoint)
            {
                alarmCounts.LowLowCount++;
            }
            else if (product.EnableLowAlarm && currentValue < product.LowSetpoint)
            {
                alarmCounts.LowCount++;
            }

            if (product.EnableLopAlarm)
            {
                if (lopValue > product.LopHighSetpoint || lopValue < product.LopLowSetpoint)
                {
                    alarmCounts.LopCount++;
                }
            }
        }

        /// <summary>
        /// Current and sample run info come from indexes 0 and 1 of the same type and are cached
        /// separately.
        /// </summary>
        public virtual CurrentRunInfo GetCurrentRunInfo()
        {
            _currentRunInfo = _currentRunInfo ?? _excelData.Resolve<CurrentRunInfo>(0);
            return _currentRunInfo;
        }

        public virtual CurrentRunInfo GetSampleRunInfo()
        {
            _sampleRunInfo = _sampleRunInfo ?? _excelData.Resolve<CurrentRunInfo>(1);
            return _sampleRunInfo;
        }

        /// <summary>
        /// Same steps as GetSampleTally at index 0: count a message, resolve once with its
        /// baseline, jitter the temperature, add histogram samples and copy the counters.
        /// </summary>
        public virtual TallyData GetCurrentTally()
        {
            UpdateCommCounters();

            if (_currentTally == null)
            {
                _currentTally = _excelData.Resolve<TallyData>(0);
                _originalTallyTemp = _currentTally.ProductTemp;
            }

            _currentTally.ProductTemp = _originalTallyTemp + (_random.Next(-5, 6) / 10.0);
            AddTallyVariability(ref _currentTally);

            _currentTally.SentMsgCount = _sentMsgCount;
            _currentTally.GoodMsgCount = _goodMsgCount;
            _currentTally.CrcMsgCount = _crcMsgCount;
            _currentTally.TimeoutCount = _timeoutCounter;
            _currentTally.InvalidMsgLengthCount = _invalidMsgLengthCount;

            return _currentTally;
        }

        public virtual TallyData GetSampleTally()
        {

            UpdateCommCounters();

            if (_sampleTally == null)
            {
                _sampleTally = _excelData.Resolve<TallyData>(1);
                _originalSampleTallyTemp = _sampleTally.ProductTemp;
            }

            _sampleTally.ProductTemp = _originalSampleTallyTemp + (_random.Next(-5, 6) / 10.0);
            AddTallyVariability(ref _sampleTally);

            _sampleTally.SentMsgCount = _sentMsgCount;
            _sampleTally.GoodMsgCount = _goodMsgCount;
            _sampleTally.CrcMsgCount = _crcMsgCount;
            _sampleTally.TimeoutCount = _timeoutCounter;
            _sampleTally.InvalidMsgLengthCount = _invalidMsgLengthCount;

            return _sampleTally;
        }

        /// <summary>
        /// Draws 10 values from a normal distribution with mean 50 and standard deviation 2.5 and
        /// truncates each to a bin index, e.g. 52.7 becomes 52; each hit adds one to that bin's
        /// histogram count.
        /// </summary>
        private void AddTallyVariability(ref TallyData tally)
        {
            const double standardDeviation = 2.5;
            const double mean = 50.0;
            const int samples = 10;

            var norm = new double[samples];
            MathNet.Numerics.Distributions.Normal.Samples(norm, mean, standardDeviation);
            var normIndexes = norm.Select((u) => (int)u).ToArray();

            foreach (var index in normIndexes)
            {
                tally.Histogram[index]++;
            }

            // Each of the 10 bin centres is checked for alarms, so one call can add up to 10 to a
            // level count, and the LOP count is tested 10 times against the same LopValue.
            var product = ReadProductAt(GetActiveProduct().ProductIndex);

            var values = normIndexes.Select((u) => CalcValueFromBinNumber(product, u)).ToArray();
            // LastValue is the centre of the last sampled bin.
            tally.LastValue = values.Last();
            foreach (var value in values)
            {
                CalcProcessAlarmsFrom(tally.AlarmCounts, product, value, tally.LopValue);
            }
        }

        /// <summary>
        /// avgCycleCount is not used. The cached reading for the address is stamped with the
        /// address, the current time and the counters, so earlier references to it see these
        /// changes too.
        /// </summary>
        public virtual SensorReading ReadSensorAt(byte address, byte avgCycleCount = 1)
        {
            UpdateCommCounters();
            var sensor = GetLocalInstanceSensorReadingAt(address);
            sensor.Rs485Address = address;
            sensor.ControllerClock = DateTime.Now;
            sensor.SentMsgCount = _sentMsgCount;
            sensor.GoodMsgCount = _goodMsgCount;
            sensor.CrcMsgCount = _crcMsgCount;
            sensor.TimeoutCount = _timeoutCounter;
            sensor.InvalidMsgLengthCount = _invalidMsgLengthCount;
            return sensor;
        }
        /// <summary>
        /// Resolved once per address and cached; this class has no write path for sensor
        /// configurations.
        /// </summary>
        public virtual SensorConfiguration ReadSensorConfigAt(byte address)
        {
            SensorConfiguration sensor;
            if (_sensorConfigs.ContainsKey(address))
            {
                sensor = _sensorConfigs[address];
            }
            else
            {
                sensor = _excelData.Resolve<SensorConfiguration>(address);
                _sensorConfigs.Add(address, sensor);
            }
            return sensor;
        }
        private SensorReading GetLocalInstanceSensorReadingAt(byte address)
        {
            SensorReading sensor;
            if (_sensorReadings.ContainsKey(address))
            {
                sensor = _sensorReadings[address];
            }
            else
            {
                sensor = _excelData.Resolve<SensorReading>(address);
                _sensorReadings.Add(address, sensor);
            }
            return sensor;
        }

        /// <summary>
        /// Always resolves afresh from the store rather than the cache, so each call returns the
        /// object ExcelData yields; that object also replaces the cached entry.
        /// </summary>
        public virtual ProductData ReadProductAt(byte index)
        {
            var product = _excelData.Resolve<ProductData>(index);
            product.Index = index;
            UpdateLocalInstanceProductData(index, product);
            return product;
        }

        /// <summary>
        /// Waits 500 ms, saves at the product index, then caches.
        /// </summary>
        public virtual void UpdateProductAt(byte index, ProductData productData)
        {
            // The sleeps in this class mimic device latency.
            Thread.Sleep(500);
            _excelData.Save(productData, index);
            UpdateLocalInstanceProductData(index, productData);
        }

        /// <summary>
        /// Adds or replaces the entry for the index.
        /// </summary>
        private void UpdateLocalInstanceProductData(byte index, ProductData productData)
        {
            if (_productDatas.ContainsKey(index))
            {
                _productDatas[index] = productData;
                return;
            }
            _productDatas.Add(index, productData);
        }

        public virtual void UpdateAoCalSettings(AoCalibrationSettings calibrationSettings)
        {
            Thread.Sleep(500);
        }

        /// <summary>
        /// Always reports success, after one second.
        /// </summary>
        public virtual bool TestConnection()
        {
            Thread.Sleep(1000);
            return true;
        }

        /// <summary>
        /// Drains the run stack: each GetNextPrimaryRun call advances and saves the start index, so
        /// a later call returns an empty list until the run indexes are set back.
        /// </summary>
        public virtual IList<ControllerRun> GetAllPrimaryRuns()
        {
            var runs = new List<ControllerRun>();
            for (var run = GetNextPrimaryRun(); run != null; run = GetNextPrimaryRun())
            {
                runs.Add(run);
            }
            return runs;
        }

        /// <summary>
        /// Pops the run at RunStartPrimaryIndex (column index+2 of the ControllerRun sheet): the start
        /// index moves on and is saved, so RunPrimaryCount counts the runs left, as on the controller.
        /// An invalid run, or a column past the last one, ends the stack with null.
        /// </summary>
        public virtual ControllerRun GetNextPrimaryRun()
        {
            // Reading the RunIndexes property here ensures _runIndexes is resolved before it is
            // incremented below.
            var run = _excelData.Resolve<ControllerRun>(RunIndexes.RunStartPrimaryIndex);
            if (!run.IsValid)
            {
                return null;
            }
            _runIndexes.RunStartPrimaryIndex++;
            _excelData.Save(_runIndexes, 0);
            return run;
        }

        public virtual void StartOnlineMeasurement()
        {
            _isOnline = true;
        }

        public virtual void StopOnlineMeasurement()
        {
            _isOnline = false;
        }

        /// <summary>
        /// The address is ignored; the single meter is reset.
        /// </summary>
        public virtual void ResetLampHourMeter(byte address)
        {
            _lampHourMeter = 0;
        }

        /// <summary>
        /// Resets all five link counters, so the next read reports 1 sent.
        /// </summary>
        public virtual void ClearCommCounters()
        {
            _crcMsgCount = 0;
            _goodMsgCount = 0;
            _invalidMsgLengthCount = 0;
            _sentMsgCount = 0;
            _timeoutCounter = 0;
        }

        public virtual void ClearErrors()
        {
        }

        /// <summary>
        /// Does nothing until GetSampleTally has resolved the sample tally. Clears the histogram to
        /// 100 empty bins and the five alarm counts; LastValue, the temperature and the link
        /// counters stay as they are.
        /// </summary>
        public virtual void ClearSampleTally()
        {
            if (_sampleTally == null)
            {
                return;
            }
            _sampleTally.Histogram = new double[100];
            _sampleTally.AlarmCounts.LopCount = 0;
            _sampleTally.AlarmCounts.HighHighCount = 0;
            _sampleTally.AlarmCounts.HighCount = 0;
            _sampleTally.AlarmCounts.LowCount = 0;
            _sampleTally.AlarmCounts.LowLowCount = 0;
        }

        public virtual void ResetToFactoryDefaults()
        {
        }

        /// <summary>
        /// Saves at index 0 and then caches, so GetActiveProduct returns this object and later
        /// reads take bins and alarms from its product index.
        /// </summary>
        public virtual void SetActiveProduct(ActiveProductArgs activeProductArgs)
        {
            _excelData.Save(activeProductArgs, 0);
            _activeProductArgs = activeProductArgs;
        }

        public virtual ActiveProductArgs GetActiveProduct()
        {
            _activeProductArgs = _activeProductArgs ?? _excelData.Resolve<ActiveProductArgs>();
            return _activeProductArgs;
        }

        /// <summary>
        /// Reading Version loads it if needed; MinorVersion becomes 0 to 254 and is not saved.
        /// </summary>
        public virtual void UpdateFirmware(UpdateFirmwareArgs data)
        {
            Thread.Sleep(10);
            Version.MinorVersion = (byte)_random.Next(0, 255);
        }

        public virtual void SetAnalogOutput(byte channelNo, double value, bool calibrateMode = false)
        {
            Thread.Sleep(250);
        }

        /// <summary>
        /// Only waits 250 ms; the active product seen by GetActiveProduct stays as it was.
        /// </summary>
        public virtual void SetActiveProductTo(byte productIndex)
        {
            Thread.Sleep(250);
        }

        /// <summary>
        /// Returns a default LargePayload after 250 ms.
        /// </summary>
        public LargePayload TestLargePayload()
        {
            Thread.Sleep(250);
            return new LargePayload();
        }
    }
}
