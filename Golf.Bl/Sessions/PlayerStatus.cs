namespace Golf.Bl.Sessions
{
    public enum PlayerStatus
    {
        Idle = 0,
        Record = 1,
        Replay = 2,
        // Names other versions of the files use.
        Stopped = Idle,
        Stop = Idle,
        Recording = Record,
        Playing = Replay,
        Play = Replay,
        Paused = 3,
        PAUSED = Paused
    }
}
