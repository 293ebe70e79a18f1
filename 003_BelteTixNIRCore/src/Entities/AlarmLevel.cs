/*
 * Alarm severities, with integer codes from Information (0) to Critical (3).
 */
namespace BelteTix.NIR.Core.Entities;

public enum AlarmLevel : int
{
    Information = 0,
    Warning = 1,
    Error = 2,
    Critical = 3
}
