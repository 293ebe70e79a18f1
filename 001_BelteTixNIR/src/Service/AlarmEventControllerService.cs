/*
 * Stores a controller's alarm report as alarm events. Each AlarmEventDetected publication runs
 * StoreAlarmEvents on a background thread, which reads the alarms from the current controller
 * context. It skips empty entries, maps each alarm to an entity with a category, level and UTC
 * time, and saves them through the repository's static Instance.
 */
using System;
using System.Linq;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.PubSubEvents;
using NLog;
using Prism.Events;

namespace BelteTix.NIR.Service
{
    /// <summary>
    /// When the controller reports an active alarm, reads its alarm events from the active
    /// controller context and hands them to the repository service. The instance stored with
    /// <see cref="SetAlarmServiceInstance"/> keeps the subscription alive.
    /// </summary>
    public class AlarmEventControllerService
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static AlarmEventControllerService _instance;
        /// <summary>
        /// Called anew for each report, so the alarms come from whichever context is current at
        /// that moment.
        /// </summary>
        private readonly Func<INirControllerContext> _controllerContext;
        private readonly object _lock = new object();

        public AlarmEventControllerService(IEventAggregator eventAggregator, Func<INirControllerContext> controllerContext)
        {
            _controllerContext = controllerContext;
            eventAggregator.GetEvent<AlarmEventDetected>().Subscribe(StoreAlarmEvents, ThreadOption.BackgroundThread);
        }

        public static void SetAlarmServiceInstance(AlarmEventControllerService instance) => _instance = instance;

        private void StoreAlarmEvents()
        {
            try
            {
                // Background deliveries can overlap; the lock lets one read-and-save finish before
                // the next one reads the newest stored time.
                lock (_lock)
                {
                    // The query is lazy, so the entities are built while SaveNewAlarms enumerates
                    // them, still inside the lock and the try.
                    var alarms = _controllerContext().ReadAlarms().AlarmEvents
                        .Where(a => a != null && a.AlarmType != AlarmType.None)
                        .Select(a => new AlarmEventEntity
                        {
                            DeviceId = a.DeviceId,
                            AlarmCategory = CategoryOf(a.AlarmType),
                            AlarmLevel = a.AlarmType.ToString().EndsWith("Flag") || a.AlarmType == AlarmType.SignalClipped ? AlarmLevel.Warning : AlarmLevel.Error,
                            AlarmMessage = a.AlarmType.ToString(),
                            IsActive = a.IsActive,
                            TimestampUtc = a.Timestamp.ToUniversalTime(),
                            Value = a.Value
                        });
                    AlarmEventRepositoryService.Instance.SaveNewAlarms(alarms);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an unset repository instance, is logged and not passed on
                // to the publisher.
                Log.Error(ex, "Unable to store the controller's alarm events.");
            }
        }

        /// <summary>
        /// Alarm types not listed fall under General. For example, CoolerHwErr maps to Temperature
        /// and, because its name does not end in Flag, is stored at Error level; BrownoutFlag maps
        /// to Power at Warning level.
        /// </summary>
        private static AlarmCategory CategoryOf(AlarmType type) => type switch
        {
            AlarmType.BrownoutFlag or AlarmType.Vdc24Flag or AlarmType.Vdc5Flag => AlarmCategory.Power,
            AlarmType.HighSensorTempFlag or AlarmType.HighCellTempFlag or AlarmType.CoolerHwErr
                or AlarmType.TempSensorHwErr or AlarmType.ExtTempHwFault => AlarmCategory.Temperature,
            AlarmType.CellFailureHwErr or AlarmType.GainControlHwErr or AlarmType.GainSetpointFlag
                or AlarmType.SignalClipped => AlarmCategory.IrDetector,
            AlarmType.MotorControllerHwErr or AlarmType.MotorRpmSetpointFlag => AlarmCategory.Motor,
            AlarmType.EepromHwFault or AlarmType.RtcErr => AlarmCategory.PCBA,
            AlarmType.PulseSyncFlag => AlarmCategory.PhotoEye,
            AlarmType.LampFailure => AlarmCategory.Lamp,
            _ => AlarmCategory.General
        };
    }
}
