namespace Golf.Bl.Sessions
{
    public enum PlayerStatus
    {
        Idle = 0,
        Record = 1,
        Replay = 2
    }
}
