/*
 * Handed to the session player, which keeps it and reads nothing of it.
 */
namespace Golf.Player
{
    public class GolfSessionMask
    {
    }
}
