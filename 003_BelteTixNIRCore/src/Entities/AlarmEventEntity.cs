using System;

namespace BelteTix.NIR.Core.Entities;

/// <summary>
/// An alarm raised by a device, as stored in the AlarmEvents table.
/// </summary>
public class AlarmEventEntity
{
    public virtual long Id { get; set; }
    public virtual int DeviceId { get; set; }
    public virtual AlarmCategory AlarmCategory { get; set; }
    public virtual string AlarmMessage { get; set; } = null!;
    public virtual AlarmLevel AlarmLevel { get; set; }
    public virtual bool IsActive { get; set; }
    public virtual DateTime TimestampUtc { get; set; }
    public virtual double? Value { get; set; }
}
