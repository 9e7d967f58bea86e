/*
 * Identifies the app as Batters; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class BattersApp : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.Batters;
        string IAppCurrent.Version { get; set; }
    }
}
