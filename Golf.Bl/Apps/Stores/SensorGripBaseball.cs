/*
 * Identifies the app as SensorGripBaseball; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class SensorGripBaseball : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.SensorGripBaseball;
        string IAppCurrent.Version { get; set; }
    }
}
