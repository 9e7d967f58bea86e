/*
 * Accumulates per-sensel usage statistics per device from sessions that are not yet saved. For
 * each frame, every position with a non-zero reading increments its count and adds its value to
 * Psi. The totals are then saved under the device serial number. Stats are loaded, or created when
 * missing, and the day count is advanced when the calendar date changes.
 */
using System;
using Golf.Model;
using Golf.Model.Sessions;
using Golf.Repo.SenselCounters;
using BrisaVo.App.Extensions;

namespace Golf.Apps
{
    public class SenselCounter
    {
        private readonly ISenselCountRepository _repository;

        public SenselCounter(ISenselCountRepository repository)
        {
            _repository = repository;
        }

        public void Update(ISession session)
        {
            // Sessions already marked saved are skipped, and so are sessions with no frames.
            if (session.IsSaved)
                return;

            var frames = GetFrames(session);

            if (frames.IsEmpty())
                return;

            var stats = GetStats(session);
            IncreaseCounters(frames, stats);
            _repository.Save(stats);
        }

        private SenselCounterStats GetStats(ISession session)
        {
            var device = session.Device;
            var sn = device.GetDeviceInfo().SerialNumber;
            // A missing record is created with both arrays sized to the capacity of the device's
            // frame size.
            var stats = _repository.Get(sn) ?? CreateNew(sn, device.Settings.FrameSize);

            // DaysCount grows once per distinct day on which stats are fetched. For example, two
            // sessions on the same day add 1 in total.
            if (stats.LastDate != DateTime.Now.Date)
            {
                UpdateDates(stats);
            }

            return stats;
        }

        private void UpdateDates(SenselCounterStats stats)
        {
            stats.LastDate = DateTime.Now.Date;
            stats.DaysCount += 1;
        }

        private void IncreaseCounters(ushort[][] frames, SenselCounterStats stats)
        {
            // The first frame's length bounds the loop for every frame. Positions beyond the stats
            // arrays are skipped by the length check below.
            int capacity = frames[0].Length;


            foreach (var frame in frames)
            {
                for (int i = 0; i < capacity; i++)
                {
                    ushort px = frame[i];
                    if (px > 0 && i < stats.NonZeroCounts.Length)
                    {
                        stats.NonZeroCounts[i]++;
                        stats.Psi[i] += px;
                    }
                }
            }

            // FramesCount counts every frame, including frames whose readings are all zero.
            stats.FramesCount += frames.Length;
        }

        private SenselCounterStats CreateNew(string serialNumber, System.Drawing.Size frameSize)
        {
            return new SenselCounterStats
            {
                DeviceSn = serialNumber,
                StartDate = DateTime.Today,
                LastDate = DateTime.Today,
                FrameSize = frameSize,
                NonZeroCounts = new long[frameSize.Capacity()],
                Psi = new long[frameSize.Capacity()]
            };
        }


        /// <summary>
        /// Copies each frame's array in order; with zero frames it returns an empty array, which
        /// makes Update stop early.
        /// </summary>
        private ushort[][] GetFrames(ISession session)
        {
            if (session.FramesCount == 0)
                return new ushort[0][];

            var result = new ushort[session.FramesCount][];
            for (int i = 0; i < session.FramesCount; i++)
            {
                var frame = session.GetFrame(i);
                result[i] = frame.GetArray();
            }
            return result;
        }

    }
}
