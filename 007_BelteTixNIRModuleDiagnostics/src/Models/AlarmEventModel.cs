/*
 * Copies an alarm entity's fields into a row for the alarm summary; each property is read once, in
 * the constructor, and has no setter.
 */
using System;
using BelteTix.NIR.Core.Entities;

namespace BelteTix.NIR.ModuleDiagnostics.Models
{
    /// <summary>
    /// One row of the alarm summary.
    /// </summary>
    public class AlarmEventModel
    {
        /// <summary>
        /// A null entity throws NullReferenceException at the first read.
        /// </summary>
        public AlarmEventModel(AlarmEventEntity entity)
        {
            TimestampUtc = entity.TimestampUtc;
            AlarmLevel = entity.AlarmLevel;
            AlarmCategory = entity.AlarmCategory;
            AlarmMessage = entity.AlarmMessage;
            Value = entity.Value;
            // IsActive keeps the value it had when the row was built.
            IsActive = entity.IsActive;
            DeviceId = entity.DeviceId;
        }

        public DateTime TimestampUtc { get; }
        public AlarmLevel AlarmLevel { get; }
        public AlarmCategory AlarmCategory { get; }
        public string AlarmMessage { get; }
        public double? Value { get; }
        public bool IsActive { get; }
        public int DeviceId { get; }
    }
}
