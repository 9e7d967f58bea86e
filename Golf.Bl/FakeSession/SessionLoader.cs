/*
 * Loads fixed sample sessions, session_3 via Load or session_2 via Load2, from a Sessions folder
 * four directories above the working directory, through ISessionDataRepository. Each is then
 * prepared: sensor calibration switched on, store rebuilt, first mask activated; the last one
 * stays in _session.
 */
using Golf.Model.Sessions;
using Golf.Repo.Sessions;
using BrisaVo.App;
using BrisaVo.App.Sessions;
using System;

namespace Golf.Bl.FakeSession
{
    public class SessionLoader
    {
        private ISession _session;

        public ISession Load()
        {
            var path = Environment.CurrentDirectory + "\\..\\..\\..\\..\\Sessions\\session_3\\session.mxs";
            return LoadSession(path);
        }

        public ISession Load2()
        {
            var path = Environment.CurrentDirectory + "\\..\\..\\..\\..\\Sessions\\session_2\\session.mxs";
            return LoadSession(path);
        }

        private ISession LoadSession(string path)
        {
            var sessionService = Di.Get<ISessionDataRepository>();
            var sessionData = sessionService.Get(path);

            _session = new Session(sessionData);
            _session.Device.Settings.UseSensorCalibration = true;
            var storeRebuilder = Di.Get<SessionStoreRebuilder>();
            storeRebuilder.Rebuild(_session);
            // Masks must hold at least one entry, otherwise the indexer throws.
            _session.Masks[0].Active = true;
            
            return _session;
        }
    }
}
