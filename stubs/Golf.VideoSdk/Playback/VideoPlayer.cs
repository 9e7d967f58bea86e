/*
 * Stand-in for the camera / video library's video player; it decodes and draws nothing. It keeps
 * what it was asked to open and the time of the last frame it was asked to show.
 */
using System;

namespace Golf.VideoSdk.Playback
{
    public class VideoPlayer : IVideoPlayer
    {
        public IVideoSurface Surface { get; private set; }

        public string PathToVideo { get; private set; }

        public DateTime SessionStartTime { get; private set; }

        public double ShiftVideoTime { get; private set; }

        public int UserShiftVideoTime { get; private set; }

        /// <summary>
        /// The session time of the frame last shown.
        /// </summary>
        public DateTime FrameTime { get; private set; }

        public void Open(IVideoSurface surface, string pathToVideo, DateTime sessionStartTime, double shiftVideoTime, int userShiftVideoTime)
        {
            Surface = surface;
            PathToVideo = pathToVideo;
            SessionStartTime = sessionStartTime;
            ShiftVideoTime = shiftVideoTime;
            UserShiftVideoTime = userShiftVideoTime;
        }

        public void ShowFrame(DateTime time)
        {
            FrameTime = time;
        }
    }
}
