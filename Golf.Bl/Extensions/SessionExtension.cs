/*
 * Picks the session data to show: raw when ShowCalibrated is explicitly false, calibrated
 * otherwise, each falling back to the other when null; a null settings chain means calibrated.
 */
using BrisaVo.App.Sessions;
using Golf.Model.Sessions;
using BrisaVo.App.Masks;

namespace Golf.Bl.Extensions
{
    public static class SessionExtension
    {
        public static ISessionData GetVisibleData(this ISession session)
        {
            if (session == null) return null;

            var calibrated = session.Data;
            var unCalibrated = session.DataRaw;
            return session.Device?.SettingsPack?.PlayerSettings?.ShowCalibrated == false
                   ? unCalibrated ?? calibrated
                   : calibrated ?? unCalibrated;
        }
    }
}
