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
        Grip = 6,
        // Names other versions of the files use. Windows (the type the program starts with), Balance
        // (DynamicFormulaPack) and PITCHER (LegMask, LegsHolder) run the pitcher path.
        Windows = Pitcher,
        Balance = Pitcher,
        PITCHER = Pitcher,
        SensorGrip = SensorGripGolf,
        BATTERS_PUSHUP = Batters,
        BATTERS_STANDUP = 7,
        Dynamic = 8,
        Maximal = 9,
        GolfAndPitcher = 10,
        GolfAndMobile = 11,
        MobileOnly = 12,
        Synergy = 13,
        Kiosk = 14,
        Lite = 15,
        Pro = 16,
        Business = 17,
        Hitman = 18,
        Baseball = 19,
        Sessions = 20,
        Studio = 21,
        General = 22
    }
}
