/*
 * Wraps a session's frame data together with its markers, playback position and display settings.
 * Data is the frame source that every frame query reads. DataRaw holds the Std-unit data when
 * there is any. Range removal is applied to both, so they stay aligned. A session is built either
 * from data alone or from a device plus a store. AcceptStore can swap in a store later. Frames
 * pushed through AcceptFrames go to that store, so this path needs a store to have been supplied
 * first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.App.Calculators;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.App.Tools;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Tools;
using Range = BrisaVo.App.Models.Range;

namespace Golf.Model.Sessions
{
    public class Session : ISession, ISessionStore, IEquatable<ISession>
    {
        private ISessionStore _store;
        protected Session()
        {
            Markers = new List<Marker>();
        }

        public Session(ISessionData data) : this()
        {
            Data = data;
            // Only Std-unit data is kept as raw; other units leave DataRaw null, so Remove and
            // SdkVersion work on Data alone.
            if (data.Units == BrisaVoDataUnits.Std)
            {
                DataRaw = data;
            }
            Device = data.Device;
        }
        public Session(IMexDevice device, ISessionStore store) : this()
        {
            _store = store;
            // Prefers the store's processed data and uses the raw data when the store has none.
            Data = store.Data ?? store.DataRaw;
            DataRaw = store.DataRaw;
            Device = device;
        }

        public string Id { get; set; }
        public ISessionData Data { get; private set; }
        public ISessionData DataRaw { get; private set; }
        public IMexDevice Device { get; private set; }

        public DrawnMaskCollection Masks => Data.Selections;

        public string PathToVideo { get; set; }

        public int CurrentFrameNo { get; set; }
        public bool IsSaved => Id.IsNotEmpty();
        public IList<Marker> Markers { get; set; }
        public int FramesCount => Data.FramesCount;
        public Size FrameSize => Data.FrameSize;
        public bool IsLive { get; set; }
        public bool IsCalibration { get; set; }
        public bool IsNewPitcher => FrameSize.Width > 112;
        public int BothMax { get; set; }
        public int LeadMax { get; set; }
        public int PowerMax { get; set; }
        public double ShiftVideoTime { get; set; }
        public int UserShiftVideoTime { get; set; }
        public int UseCalibrationForPutter { get; set; }

        public void AcceptStore(ISessionStore store)
        {
            _store = store;
            DataRaw = store.DataRaw;
            Data = store.Data ?? store.DataRaw;
            // The device is taken from the new data, unlike the device-plus-store constructor,
            // which keeps the device it was given.
            Device = Data.Device;
        }

        public IDataFrame GetFrame()
        {
            return Data.GetFrame(CurrentFrameNo);
        }

        public void Remove(Range range)
        {
            Data.RemoveRange(range);
            // The reference check stops the range from being removed twice when Data and DataRaw
            // are the same object, as happens when the data constructor got Std data.
            if (DataRaw != null && Data != DataRaw)
            {
                DataRaw.RemoveRange(range);
            }
            // Pulls the current frame back inside the shortened session; if every frame was
            // removed, it becomes -1.
            if (CurrentFrameNo >= FramesCount)
            {
                CurrentFrameNo = FramesCount - 1;
            }
        }

        public double GetDurationInSec()
        {
            // A session with fewer than two frames has no span and reports 0 seconds.
            if (FramesCount < 2)
            {
                return 0;
            }
            else
            {
                return (GetFrameInfo(FramesCount - 1).TimeStamp - GetFrameInfo(0).TimeStamp).TotalSeconds;
            }
        }

        /// <summary>
        /// Binary search over frame times measured from frame 0. An exact match returns that frame.
        /// Otherwise the result is close but may fall on either side. With frames at 0, 1, 2 and 3
        /// s, a query of 1.5 returns frame 1 and a query of 2.5 returns frame 3. A time before the
        /// start, such as -1, returns -1.
        /// </summary>
        public int FindFrameNoByTime(double timeInSessionSec)
        {
            if (Data.FramesCount < 2)
            {
                return 0;
            }

            int left = 0;
            int right = Data.FramesCount - 1;
            var start = Data.GetFrameInfo(0).TimeStamp;
            while (left < right)
            {
                int middle = left + (right - left) / 2;
                double currentDiff = (Data.GetFrameInfo(middle).TimeStamp - start).TotalSeconds;
                if (currentDiff > timeInSessionSec)
                {
                    right = middle - 1;
                }
                else if (currentDiff < timeInSessionSec)
                {
                    left = middle + 1;
                }
                else
                {
                    return middle;
                }
            }

            return right;
        }

        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            // Forwards to the store; _store is set only by the device-plus-store constructor or by
            // AcceptStore.
            _store.AcceptFrames(frames);
        }

        /// <summary>
        /// Reports the raw data's SDK version when raw data exists, otherwise the version from
        /// Data.
        /// </summary>
        public string SdkVersion => (DataRaw ?? Data).SdkVersion;
        public IDataFrame GetFrame(int index)
        {
            return Data.GetFrame(index);
        }

        public IDataFrameInfo GetFrameInfo(int frameNumber)
        {
            return Data.GetFrameInfo(frameNumber);
        }

        /// <summary>
        /// Two sessions count as equal when their Id, frame count and user video shift match;
        /// markers and other settings are not compared.
        /// </summary>
        public bool Equals(ISession other)
        {
            return other != null && other.Id == Id
                    && other.FramesCount == FramesCount
                    && other.UserShiftVideoTime == UserShiftVideoTime
                ;
        }

        public override string ToString()
        {
            return $"{FramesCount} - {CurrentFrameNo} live={IsLive} calib={IsCalibration}";
        }
    }
}
