/*
 * Application modes. Several names are aliases sharing one value, such as LiveDevice and Lab,
 * which both equal Live (3). ToString cannot tell aliases apart, and a switch allows only one case
 * label per value.
 */
namespace Golf.Apps
{
    public enum AppMode
    {
        Review = 0,
        Manual = 1,
        Auto = 2,
        Live = 3,
        ChangePlayer = 4,
        Calibration = 5,
        // Names other versions of the files use.
        LiveDevice = Live,
        Lab = Live,
        SessionsExplorer = Review,
        Session = Review,
        Commom = Review,
        OPEN_SESSION = Review,
        Compare = 6,
        Developer = 7,
        Putt = 8,
        SetupDevices = 9,
        TakingMenu = 10
    }
}
