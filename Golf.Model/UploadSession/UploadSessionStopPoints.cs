/*
 * Keeps one time per user id. Update stores a session record's change time under its student's id.
 * It overwrites any earlier value, even one that is later. GetTime returns DateTime.MinValue for
 * ids that were never recorded.
 */
using System;
using System.Collections.Generic;
using Golf.Model.Sessions;

namespace Golf.Model.UploadSession
{
    public class UploadSessionStopPoints
    {
        public IDictionary<string, DateTime> UserIdToLastTime { get; } = new Dictionary<string, DateTime>();
        /// <summary>
        /// Throws if the user id is already present, unlike Update.
        /// </summary>
        public void Add(string userId, DateTime localTime)
        {
            UserIdToLastTime.Add(userId, localTime);
        }

        public void Update(SessionRecord record)
        {
            // Requires record.Student to be set, since its Id is the dictionary key.
            var id = record.Student.Id;
            var time = record.ChangeTime;
            if (!UserIdToLastTime.ContainsKey(id))
            {
                UserIdToLastTime.Add(id, DateTime.MinValue);
            }

            UserIdToLastTime[id] = time;
        }

        public DateTime GetTime(string studentId)
        {
            if (UserIdToLastTime.ContainsKey(studentId))
            {
                return UserIdToLastTime[studentId];
            }

            return DateTime.MinValue;
        }
    }
}
