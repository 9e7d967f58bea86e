/*
 * A row of the session explorer: the fields of a session's record that the list shows, and the
 * chart maxima that the loaded session takes from it.
 */
using System;
using Golf.Model.Sessions;

namespace Golf.SessionExplorer
{
    public class SessionExplorerRecordViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime StartTimeRecording { get; set; }
        public double DurationSec { get; set; }
        public int BothMax { get; set; }
        public int LeadMax { get; set; }
        public int PowerMax { get; set; }

        public static SessionExplorerRecordViewModel ToVm(SessionRecord record)
        {
            return new SessionExplorerRecordViewModel
            {
                Id = record.Id,
                Name = record.Name,
                StartTimeRecording = record.StartTimeRecording,
                DurationSec = record.DurationSec,
                BothMax = record.BothMax,
                LeadMax = record.LeadMax,
                PowerMax = record.PowerMax
            };
        }
    }
}
