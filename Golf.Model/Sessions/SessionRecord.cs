/*
 * Summarises a stored session for listing and saving: identity, name and comment, frame count, the
 * three max values, video offsets, a student snapshot, and the recording and change times.
 */
using System;
using BrisaVo.SDK.Tools;

namespace Golf.Model.Sessions
{
    public class SessionRecord
    {
        public string Id { get; set; }
        /// <summary>
        /// End minus start, so a recording from 10:00:00 to 10:01:30 gives 90; an end earlier than
        /// the start gives a negative value.
        /// </summary>
        public double DurationSec => (EndTimeRecording - StartTimeRecording).TotalSeconds;
        public int FramesCount { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public int BothMax { get; set; }
        public int LeadMax { get; set; }
        public int PowerMax { get; set; }
        public double ShiftVideoTime { get; set; }
        public int UserShiftVideoTime { get; set; }
        public string DeviceTypeName { get; set; }
        public int UseCalibrationForPutter { get; set; }
        public string Club { get; set; }

        public StudentEm Student { get; set; }
        public DateTime StartTimeRecording { get; set; }
        public DateTime EndTimeRecording { get; set; }
        public DateTime ChangeTime { get; set; }
        public string GetFileName()
        {
            // The file name is derived from Id alone through FileFormat.ToMxs.
            return FileFormat.ToMxs(Id);
        }
    }
}
