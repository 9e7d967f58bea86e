/*
 * Identifies the app as HarvesterStatistic; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class HarvesterStatistic : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.HarvesterStatistic;
        string IAppCurrent.Version { get; set; }
    }
}
