namespace Golf.Apps
{
    public enum AppMode
    {
        Review = 0,
        Manual = 1,
        Auto = 2,
        Live = 3,
        ChangePlayer = 4,
        Calibration = 5
    }
}
