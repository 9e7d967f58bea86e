/*
 * Holds counters for one device identified by serial: two long arrays, frame and day counts, start
 * and last dates, and the frame size.
 */
using System;
using System.Drawing;

namespace Golf.Model
{
    public class SenselCounterStats
    {
        public long[] Psi { get; set; }
        public long[] NonZeroCounts { get; set; }

        public long FramesCount { get; set; }
        public DateTime LastDate { get; set; }
        public DateTime StartDate { get; set; }
        public long DaysCount { get; set; }
        public string DeviceSn { get; set; }
        public Size FrameSize { get; set; }
    }
}
