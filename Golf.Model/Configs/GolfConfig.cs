/*
 * Exposes one process-wide chart config and one app config, both created once by the static
 * constructor, plus a settable debug flag.
 */
namespace Golf.Model.Configs
{
    public static class GolfConfig
    {
        static GolfConfig()
        {
            Chart = new ChartConfig();
            App = new GolfAppConfig();
        }

        public static ChartConfig Chart { get; }
        public static GolfAppConfig App { get; }
        public static bool IsDebug { get; set; }


    }
}
