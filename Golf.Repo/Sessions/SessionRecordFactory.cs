/*
 * Builds an unsaved session record from a live session and a student id. It copies the session's
 * maxima and time-shift settings, takes the start and end times from the first and last frames,
 * and stores the student in embedded form. It names the record from a per-day counter and a serial
 * cut from the device file name.
 */
using System;
using Golf.Model;
using Golf.Model.Sessions;
using Golf.Repo.Core;
using Golf.Repo.Students;

namespace Golf.Repo.Sessions
{
    internal class SessionRecordFactory
    {
        private readonly IStudentRepository _studentRepository;

        private readonly SessionRecordRepository _recordRepository;

        public SessionRecordFactory(IStudentRepository studentRepository, SessionRecordRepository recordRepository)
        {
            _studentRepository = studentRepository;
            _recordRepository = recordRepository;
        }

        public SessionRecord Create(ISession session, string studentId)
        {
            var student = _studentRepository.Get(x => x.Id == studentId);
            // The counter is one more than the number of this student's records that started after
            // midnight today. For example, two earlier recordings today give 3 and a name like "#3
            // - ...". The student id must match a stored student, because student.Id is read
            // without a null check.
            var counter = _recordRepository.Load(x => x.Student.Id == student.Id && x.StartTimeRecording > DateTime.Today).Count + 1;
            var record = new SessionRecord
            {
                FramesCount = session.FramesCount,
                Student = StudentEm.Create(student),
                BothMax = session.BothMax,
                LeadMax = session.LeadMax,
                PowerMax = session.PowerMax,
                ShiftVideoTime = session.ShiftVideoTime,
                DeviceTypeName = DeviceMap.Parse(session.Device?.GetDeviceInfo().ProductId.ToString()).Name,
                UseCalibrationForPutter = session.UseCalibrationForPutter,
                UserShiftVideoTime = session.UserShiftVideoTime
            };

            // With no frames, the start and end times keep their default values.
            if (record.FramesCount > 0)
            {
                var firstFrame = session.GetFrame(0);
                var lastFrame = session.GetFrame(session.FramesCount - 1);

                record.StartTimeRecording = firstFrame.TimeStamp;
                record.EndTimeRecording = lastFrame.TimeStamp;
            }

            // Calibration records are named "#Calibration-" plus the serial and do not use the
            // counter.
            if (session.IsCalibration)
            {
               if(session.Device != null && session.Device.FileName != null) 
               {
                    record.Name = "#Calibration-" + getSNfromFileName(session.Device.FileName);
               }
               else 
               {
                    record.Name = "#Calibration-UNKNOWN";
               }
            }
            else 
            {
                if(session.Device != null && session.Device.FileName != null) 
                {
                    record.Name = string.Format("#{0} - ", counter) + getSNfromFileName(session.Device.FileName);
                }
                else 
                {
                    record.Name = string.Format("#{0} - UNKNOWN device", counter);
                }
            }
            if(session.Device != null && session.Device.FileName != null) 
            {
                record.Club = getSNfromFileName(session.Device.FileName);
            }

            return record;
        }

        /// <summary>
        /// Takes the part after the first underscore, then the text between its first and second
        /// 'N'. For example, "ab_SN123_x" gives "123". A name without an underscore, or without an
        /// 'N' in that part, throws IndexOutOfRangeException.
        /// </summary>
        private string getSNfromFileName(string FileName) {
            return FileName.Split('_')[1].Split('N')[1];
        }
    }
}
