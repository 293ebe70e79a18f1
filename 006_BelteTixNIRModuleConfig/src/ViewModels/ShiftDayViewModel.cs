/*
 * Presents one day of one shift as bindable properties that read and write straight through to a
 * shared AutoShiftData object via PropertyInfo handles. Edits therefore change the same object
 * that the setup view model compares and writes. Only Enabled and TimeStart are marked for
 * display. Hour and Minute carry the data behind TimeStart, while Rotation and Shift are plain
 * auto-properties not tied to the data.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using BelteTix.NIR.Controller.Common;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ShiftDayViewModel
    {
        private readonly AutoShiftData _autoShiftData;
        private readonly PropertyInfo _enabledPi;
        private readonly PropertyInfo _startHourPi;
        private readonly PropertyInfo _startMinutePi;

        public ShiftDayViewModel(AutoShiftData autoShiftData, PropertyInfo enabledPi, PropertyInfo startHourPi, PropertyInfo startMinutePi)
        {
            // All three handles are required; a property name missing from AutoShiftData shows up
            // here as ArgumentNullException.
            _autoShiftData = autoShiftData ?? throw new ArgumentNullException(nameof(autoShiftData));
            _enabledPi = enabledPi ?? throw new ArgumentNullException(nameof(enabledPi));
            _startHourPi = startHourPi ?? throw new ArgumentNullException(nameof(startHourPi));
            _startMinutePi = startMinutePi ?? throw new ArgumentNullException(nameof(startMinutePi));
        }

        [DisplayName(@"Enable")]
        public bool Enabled
        {
            // The unboxing cast throws InvalidCastException unless the underlying property is a
            // bool.
            get => (bool) _enabledPi.GetValue(_autoShiftData, null);
            set => _enabledPi.SetValue(_autoShiftData, value);
        }

        [Browsable(false)]
        public byte Hour
        {
            // As with Enabled, the underlying property must be a byte for this cast to succeed.
            get => (byte) _startHourPi.GetValue(_autoShiftData, null);
            set => _startHourPi.SetValue(_autoShiftData, value);
        }

        [Browsable(false)]
        public byte Minute
        {
            get => (byte) _startMinutePi.GetValue(_autoShiftData, null);
            set => _startMinutePi.SetValue(_autoShiftData, value);
        }

        [Browsable(false)]
        public byte Rotation { get; set; }

        [Browsable(false)]
        public byte Shift { get; set; }

        [DisplayName(@"Start Time")]
        public DateTime? TimeStart
        {
            // The date part is fixed and only hour and minute matter: Hour 7, Minute 30 gives
            // 2000-01-01 07:30:00.
            get => new DateTime(2000, 1, 1, Hour, Minute, 0);
            set
            {
                // A null value falls back to default(DateTime), which sets the start to 00:00;
                // seconds are dropped.
                Hour = (byte) (value ?? default).Hour;
                Minute = (byte) (value ?? default).Minute;
            }
        }
    }
}
