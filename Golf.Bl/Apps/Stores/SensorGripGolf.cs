/*
 * Identifies the app as SensorGripGolf; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class SensorGripGolf : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.SensorGripGolf;
        string IAppCurrent.Version { get; set; }
    }
}
