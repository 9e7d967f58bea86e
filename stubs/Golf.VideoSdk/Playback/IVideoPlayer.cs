/*
 * Stand-in for the camera / video library: a player that shows a session's video on a surface,
 * at the frame that belongs to a time of the session.
 */
using System;

namespace Golf.VideoSdk.Playback
{
    public interface IVideoPlayer
    {
        void Open(IVideoSurface surface, string pathToVideo, DateTime sessionStartTime, double shiftVideoTime, int userShiftVideoTime);

        void ShowFrame(DateTime time);
    }
}
