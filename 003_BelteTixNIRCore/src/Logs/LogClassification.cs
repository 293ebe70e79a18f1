/*
 * Log entry classifications with explicit integer codes from General (0) to Security (10).
 */
namespace BelteTix.NIR.Core.Logs;

public enum LogClassification : int
{
    General = 0,
    Network = 1,
    Firmware = 2,
    Product = 3,
    Alarms = 4,
    Application = 5,
    Info = 6,
    Inspection = 7,
    Message = 8,
    Audit = 9,
    Security = 10,
}
