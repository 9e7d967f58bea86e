/*
 * Calibration outcome. Unknown is 0, so a default value means unknown.
 */
namespace Golf.Apps
{
    public enum CalibrationState
    {
        Unknown = 0,
        Success = 1,
        Failed = 2
    }
}
