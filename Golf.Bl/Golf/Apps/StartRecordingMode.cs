/*
 * Recording start modes. StartStop is 0 and is therefore the default value.
 */
namespace Golf.Apps
{
    public enum StartRecordingMode
    {
        StartStop = 0,
        MiddleSession = 1
    }
}
