/*
 * Feeds incoming frames into a session while keeping it bounded by duration. When the session has
 * run longer than the loop size in seconds, all of its frames are removed and the formula pack is
 * cleared before the new frames are appended. AcceptStore takes over another store's Data and
 * DataRaw references.
 */
using System.Collections.Generic;
using Golf.Bl.Formula;
using Golf.Model.Sessions;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Models;

namespace Golf.Player
{
    public class SessionLoop : ISessionStore
    {
        private readonly IFormulaPack _formulaPack;

        public ISessionData Data { get; private set; }
        public ISessionData DataRaw { get; private set; }

        private readonly ISession _session;
        private readonly int _loopSeconds;
        private readonly object _lock=new object();

        public SessionLoop(IFormulaPack formulaPack, ISession session,int loopSize)
        {
            _formulaPack = formulaPack;
            _session = session;
            _loopSeconds = loopSize;
        }

        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            // Trimming and appending run under one lock, so concurrent AcceptFrames calls cannot
            // interleave a removal with another caller's append.
            lock (_lock)
            {
                // A loop size of zero or less disables trimming. With loopSize 10, frames
                // accumulate until the duration exceeds 10 s; then frames 0 through FramesCount-1
                // are removed at once rather than the oldest ones only.
                if (_loopSeconds > 0 && _session.GetDurationInSec() > _loopSeconds)
                {
                    _session.Remove(new Range(0, _session.FramesCount - 1));
                    // The formula pack is cleared together with the frames, so its state starts
                    // again with the emptied session.
                    _formulaPack.Clear();
                }

                _session.AcceptFrames(frames);
            }
        }

        public void AcceptStore(ISessionStore store)
        {
            Data = store.Data;
            DataRaw = store.DataRaw;
        }
    }
}
