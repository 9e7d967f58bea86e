using BrisaVo.App.Sessions;
using Golf.Model.Sessions;

namespace Golf.Repo.Sessions
{
    /// <summary>
    /// The frame data of a session, kept as an .mxs file in the session's folder.
    /// </summary>
    public interface ISessionDataRepository
    {
        ISessionData Get(SessionRecord record);
        ISessionData Get(string path);
        void Save(ISessionData data, SessionRecord record);
        void Delete(SessionRecord record);
        bool CheckDataFileExists(SessionRecord record);
    }
}
