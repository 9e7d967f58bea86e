/*
 * Names of the performers that the session player looks up by name.
 */
namespace Golf.Bl.Player
{
    public static class Painter
    {
        public const string AUTO_STOP = "AutoStop";
    }
}
