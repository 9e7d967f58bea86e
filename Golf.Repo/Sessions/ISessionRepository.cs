/*
 * Interface for getting sessions and their records by id, picking records with a predicate, saving
 * sessions under a student id, and deleting or checking them by id.
 */
using System;
using System.Collections.Generic;
using Golf.Model.Sessions;

namespace Golf.Repo.Sessions
{
    /// <summary>
    /// Saved sessions: their records, frame data, markers and exports.
    /// </summary>
    public interface ISessionRepository
    {
        ISession Get(string id);
        SessionRecord GetRecord(string id);
        IList<SessionRecord> Load(Func<SessionRecord, bool> predicate);
        void Save(ISession session, string studentId);
        /// <summary>
        /// SessionController calls this instead of Save for sessions whose IsCalibration is set.
        /// </summary>
        void SaveCalibrationSession(ISession session, string studentId);
        void Save(SessionRecord record);
        void SaveCSV(ISession session);
        void Delete(string id);
        bool CheckFileExists(string id);
    }
}
