/*
 * Identifies the app as Pitcher; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class PitcherApp : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.Pitcher;
        string IAppCurrent.Version { get; set; }
    }
}
