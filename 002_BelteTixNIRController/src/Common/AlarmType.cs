/*
 * Alarm codes with explicit numeric values, so casting a code read as a number gives the matching
 * member.
 */
namespace BelteTix.NIR.Controller.Common
{
    public enum AlarmType
    {
        None = 0,
        BrownoutFlag = 1,
        HighSensorTempFlag = 2,
        HighCellTempFlag = 3,
        CellFailureHwErr = 4,
        CoolerHwErr = 5,
        MotorControllerHwErr = 6,
        MotorRpmSetpointFlag = 7,
        GainControlHwErr = 8,
        HumidityHwErr = 9,
        GainSetpointFlag = 10,
        TempSensorHwErr = 11,
        HighHumidityFlag = 12,
        ExtTempHwFault = 13,
        /// <summary>
        /// No member is numbered 14, so casting 14 yields an unnamed AlarmType value rather than an
        /// error.
        /// </summary>
        Vdc24Flag = 15,
        Vdc5Flag = 16,
        EepromHwFault = 17,
        SignalClipped = 18,
        PulseSyncFlag = 19,
        LampFailure = 20,
        RtcErr = 21, 
    }
}
