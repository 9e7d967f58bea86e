namespace Golf.Bl.Apps.Stores
{
    public enum AppCurrentType
    {
        HarvesterStatistic = 0,
        SensorGripGolf = 1,
        SensorGripBaseball = 2,
        Pitcher = 3,
        Batters = 4,
        Golf = 5,
        Grip = 6
    }
}
