/*
 * Edits the automatic shift schedule, made of two rotations by three shifts by seven days, where
 * each day has an enable flag and a start time. On activation it reads AutoShiftData from the
 * controller and builds one ShiftDayViewModel per day. Each of these is bound by reflection to the
 * matching properties of that object and placed into one of six collections. Edits go straight
 * into _shiftInfo, so AreTheSame can compare it with the controller's original copy and
 * WriteControllerData can send it back. Read and write failures are published as
 * HistoryExceptionRaisedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using BelteTix.NIR.ModuleConfig.Controllers;
using MahApps.Metro.Controls.Dialogs;
using Prism;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using NLog;
using KellermanSoftware.CompareNetObjects;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.PubSubEvents;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class SetupAutoShiftsViewModel : ConfigControllerViewModelBase, IActiveAware, IRegionMemberLifetime
    {
        private readonly ConfigRabbitController _rabbitController;
        private readonly IEventAggregator _eventAggregator;

        private AutoShiftData _shiftInfo;

        private bool _isActive;

        /// <summary>
        /// The collections are named by rotation and shift; each is filled with seven day entries,
        /// day 1 first.
        /// </summary>
        public ObservableCollection<ShiftDayViewModel> R1S1ViewModels { get; set; } = new ObservableCollection<ShiftDayViewModel>();
        public ObservableCollection<ShiftDayViewModel> R1S2ViewModels { get; set; } = new ObservableCollection<ShiftDayViewModel>();
        public ObservableCollection<ShiftDayViewModel> R1S3ViewModels { get; set; } = new ObservableCollection<ShiftDayViewModel>();
        public ObservableCollection<ShiftDayViewModel> R2S1ViewModels { get; set; } = new ObservableCollection<ShiftDayViewModel>();
        public ObservableCollection<ShiftDayViewModel> R2S2ViewModels { get; set; } = new ObservableCollection<ShiftDayViewModel>();
        public ObservableCollection<ShiftDayViewModel> R2S3ViewModels { get; set; } = new ObservableCollection<ShiftDayViewModel>();

        public SetupAutoShiftsViewModel(ConfigRabbitController rabbitController, IEventAggregator eventAggregator, IDialogCoordinator dialogCoordinator)
            : base(dialogCoordinator)
        {
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        public bool KeepAlive => false;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                IsActiveChanged?.Invoke(this, new EventArgs());
                // Only activation reads and rebuilds; deactivation just raises the event.
                if (!_isActive) return;
                UpdateViewModel();
            }
        }

        private void UpdateViewModel()
        {
            ReadControllerData();
            // Depends on ReadControllerData having set _shiftInfo, which every ShiftDayViewModel
            // shares.
            FillDayModels();
        }

        public event EventHandler IsActiveChanged;

        protected override bool AreTheSame()
        {
            var config = new ComparisonConfig {MaxDifferences = 1};
            var comparer = new CompareLogic(config);
            // MaxDifferences of one stops at the first difference, which is enough for an equal or
            // not-equal answer.
            var result = comparer.Compare(_rabbitController.AutoShiftDataOrig, _shiftInfo);
            return result.AreEqual;
        }

        protected override void WriteControllerData()
        {
            // A failed write is published instead of thrown, so the caller sees no exception.
            try { _rabbitController.WriteShiftData(_shiftInfo); }
            catch (Exception e) { _eventAggregator.GetEvent<HistoryExceptionRaisedEvent>().Publish(new HistoryExceptionRaisedEventArgs(e)); }
        }

        private void ReadControllerData()
        {
            try { _shiftInfo = _rabbitController.ReadShiftData(); }
            catch (Exception e) { _eventAggregator.GetEvent<HistoryExceptionRaisedEvent>().Publish(new HistoryExceptionRaisedEventArgs(e)); }
        }

        private void FillDayModels()
        {
            // If the read failed before any data was loaded, _shiftInfo is still null and no day
            // entries are built.
            if (_shiftInfo == null) return;
            for (byte rotation = 1; rotation <= 2; rotation++)
            for (byte shift = 1; shift <= 3; shift++)
            {
                var dayViewModels = new List<ShiftDayViewModel>();
                for (var day = 1; day <= 7; day++)
                {
                    // GetProperty returns null for a name AutoShiftData lacks, and
                    // ShiftDayViewModel then throws ArgumentNullException.
                    var enabledPi = GetEnabled(rotation, shift, day);
                    var startHourPi = GetStartHour(rotation, shift, day);
                    var startMinutePi = GetStartMinute(rotation, shift, day);
                    dayViewModels.Add(new ShiftDayViewModel(_shiftInfo, enabledPi, startHourPi, startMinutePi));
                }

                // Packs rotation into the high byte and shift into the low byte: rotation 1, shift
                // 2 gives 256 | 2 = 258, and rotation 2, shift 3 gives 512 | 3 = 515.
                var key = rotation << 8 | shift;
                switch (key)
                {
                    case 257:
                        R1S1ViewModels.AddRange(dayViewModels);
                        break;
                    case 258:
                        R1S2ViewModels.AddRange(dayViewModels);
                        break;
                    case 259:
                        R1S3ViewModels.AddRange(dayViewModels);
                        break;
                    case 513:
                        R2S1ViewModels.AddRange(dayViewModels);
                        break;
                    case 514:
                        R2S2ViewModels.AddRange(dayViewModels);
                        break;
                    case 515:
                        R2S3ViewModels.AddRange(dayViewModels);
                        break;
                }
            }
        }

        private PropertyInfo GetEnabled(int rotation, int shift, int day)
        {
            // Builds names such as Rotation1Shift2Day3Enabled; the lookup depends on AutoShiftData
            // keeping this naming pattern.
            var propName = $"Rotation{rotation}Shift{shift}Day{day}Enabled";
            return typeof(AutoShiftData).GetProperty(propName);
        }

        private PropertyInfo GetStartHour(int rotation, int shift, int day)
        {
            var propName = $"Rotation{rotation}Shift{shift}Day{day}StartHour";
            return typeof(AutoShiftData).GetProperty(propName);
        }

        private PropertyInfo GetStartMinute(int rotation, int shift, int day)
        {
            var propName = $"Rotation{rotation}Shift{shift}Day{day}StartMinute";
            return typeof(AutoShiftData).GetProperty(propName);
        }

        private PropertyInfo GetStartNumber(int rotation, int shift, int day)
        {
            var propName = $"Rotation{rotation}Shift{shift}Day{day}StartNumber";
            return typeof(AutoShiftData).GetProperty(propName);
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
