/*
 * Runs the sessions for the app (one instance). Register takes the session player (it may be
 * called again); SessionClosing stops the player and then closes.
 */
using System;
using Golf.Player;

namespace Golf.Apps
{
    public class SessionController
    {
        private ISessionPlayer _player;

        public void Register(ISessionPlayer player)
        {
            _player = player;
        }

        public void SessionClosing(Action closeAction)
        {
            try
            {
                _player?.Stop();
            }
            finally
            {
                closeAction();
            }
        }
    }
}
