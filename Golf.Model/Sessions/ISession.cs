/*
 * Describes a session of data frames, live or saved, with access to frames by index, at the
 * current position or by time, plus frame metadata, the device and its masks. It also carries a
 * video path with its time shifts, markers, calibration flags and several per-session maxima.
 * Remove cuts a range of frames out of the session.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Models;
using BrisaVo.App.Devices;
using Range = BrisaVo.App.Models.Range;


namespace Golf.Model.Sessions
{
    public interface ISession: ISessionStore, IEquatable<ISession>
    {
        string Id { get; set; }
        int CurrentFrameNo { get; set; }
        int FramesCount { get; }
        double GetDurationInSec();
        string SdkVersion { get; }
        Size FrameSize { get; }
        bool IsLive { get; set; }
        bool IsCalibration { get; set; }
        /// <summary>
        /// A frame wide enough to be split at column 111/112, as the six-board pitcher layout is.
        /// </summary>
        bool IsNewPitcher { get; }
        bool IsSaved { get; }
        int BothMax { get; set; }

        int LeadMax { get; set; }

        int PowerMax { get; set; }

        double ShiftVideoTime { get; set; }
        int UserShiftVideoTime { get; set; }
        int UseCalibrationForPutter { get; set; }
        IMexDevice Device { get; }
        DrawnMaskCollection Masks { get; }
        string PathToVideo { get; set; }
        IList<Marker> Markers { get; set; }
        IDataFrame GetFrame(int index);
        IDataFrame GetFrame();
        IDataFrameInfo GetFrameInfo(int frameNumber);
        void Remove(Range range);
        /// <summary>
        /// Maps a time offset within the session to a frame number.
        /// </summary>
        int FindFrameNoByTime(double timeInSession);
    }
}
