/*
 * Log priorities with integer codes from Unknown (0) through Fatal (6).
 */
namespace BelteTix.NIR.Core.Logs;

public enum Priority : int
{
    Unknown = 0,
    Trace = 1,
    Debug = 2,
    Info = 3,
    Warn = 4,
    Error = 5,
    Fatal = 6
}
