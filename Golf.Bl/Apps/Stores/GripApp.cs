/*
 * Identifies the app as Grip; Version is reachable only through IAppCurrent.
 */
namespace Golf.Bl.Apps.Stores
{
    public class GripApp : IAppCurrent
    {
        public AppCurrentType Type => AppCurrentType.Grip;
        string IAppCurrent.Version { get; set; }
    }
}
