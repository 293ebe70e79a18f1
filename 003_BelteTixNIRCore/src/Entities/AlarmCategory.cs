/*
 * Alarm source categories, each pinned to an explicit integer value.
 */
namespace BelteTix.NIR.Core.Entities;

public enum AlarmCategory : int
{
    General = 0,
    Power = 1,
    Temperature = 2,
    IrDetector = 3,
    Motor = 4,
    PCBA = 5,
    PhotoEye = 6,
    Lamp = 7
}
