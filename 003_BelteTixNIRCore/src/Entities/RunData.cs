/*
 * Holds one run's record for a controller and product: setpoint and count values, the histogram,
 * labels, notes, and start and end times. All members are plain virtual properties with no logic.
 */
using System;

namespace BelteTix.NIR.Core.Entities;

public class RunData
{
    public virtual int Id { get; set; }
    /// <summary>
    /// Declared non-nullable, but null until assigned.
    /// </summary>
    public virtual string ControllerName { get; set; } = null!;
    public virtual string ProductName { get; set; } = null!;
    public virtual double? HighHighSp { get; set; }
    public virtual double? HighSp { get; set; }
    public virtual double? LowSp { get; set; }
    public virtual double? LowLowSp { get; set; }
    public virtual double? LopHighSp { get; set; }
    public virtual double? LopLowSp { get; set; }
    public virtual double? HighHighCount { get; set; }
    public virtual double? HighCount { get; set; }
    public virtual double? LowCount { get; set; }
    public virtual double? LowLowCount { get; set; }
    public virtual double? LopCount { get; set; }
    public virtual double HistogramDeltaTime { get; set; }
    /// <summary>
    /// Has no initializer, so it is null until assigned.
    /// </summary>
    public virtual HistogramEntity Histogram { get; set; }
    public virtual string? UnitOfMeasure { get; set; }
    public virtual string? Optional1Label { get; set; }
    public virtual string? Optional2Label { get; set; }
    public virtual string? Optional3Label { get; set; }
    public virtual string? Note1 { get; set; }
    public virtual string? Note2 { get; set; }
    public virtual DateTime? DateStart { get; set; }
    public virtual DateTime? DateEnd { get; set; }
    /// <summary>
    /// Starts at -1 rather than 0 until a sequence is assigned.
    /// </summary>
    public virtual int SequenceId { get; set; } = -1;
}
