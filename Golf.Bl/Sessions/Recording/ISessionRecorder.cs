/*
 * Start returns a Task for recording into the given session store, while Stop is synchronous. The
 * IDisposable base requires disposal.
 */
using System;
using System.Threading.Tasks;

using _Sessions_ = BrisaVo.App.Sessions;

namespace Golf.Bl.Sessions.Recording
{
    public interface ISessionRecorder : IDisposable
    {
        Task Start(_Sessions_.ISessionStore session);

        void Stop();
    }
}
