/*
 * Identifies the app as Golf; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class GolfApp : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.Golf;
        string IAppCurrent.Version { get; set; }
    }
}
