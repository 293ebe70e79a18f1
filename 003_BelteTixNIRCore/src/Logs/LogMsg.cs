using System;

namespace BelteTix.NIR.Core.Logs;

/// <summary>
/// One application log line as written to the Log table. Priority holds the level name and
/// Category the LogClassification name.
/// </summary>
public class LogMsg
{
    public virtual long Id { get; set; }
    public virtual DateTime? TimeStamp { get; set; }
    public virtual string? Priority { get; set; }
    public virtual string? Message { get; set; }
    public virtual string? Category { get; set; }
}
