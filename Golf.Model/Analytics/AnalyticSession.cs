/*
 * Collects a session's analysed frames together with the frame grid size and the device's physical
 * frame size; the constructor starts Frames as an empty list.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK;

namespace Golf.Model.Analytics
{
    internal class AnalyticSession
    {
        public AnalyticSession()
        {
            Frames = new List<AnalyticFrame>();
        }

        public List<AnalyticFrame> Frames { get; set; }
        public Size FrameSize { get; set; }
        public RealSize DeviceSize { get; internal set; }
    }
}
