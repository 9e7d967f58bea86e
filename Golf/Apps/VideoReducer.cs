/*
 * Reduces the video state by act code. A dictionary maps each handled code to a function. Reduce
 * applies the matching function or returns the old state unchanged, and IsApplicable reports
 * whether a code is handled. VIDEO_SETTINGS_CHANGED copies the camera name and enable flag onto
 * the existing state.
 */
using System;
using System.Collections.Generic;
using Golf.Acts;
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;

namespace Golf.Apps
{
    public class VideoReducer : IReducer<VideoState>
    {
        private readonly IDictionary<string, Func<VideoState, IAct, VideoState>>
            _dictionary = new Dictionary<string, Func<VideoState, IAct, VideoState>>();

        public VideoReducer()
        {
            _dictionary.Add(Act.VIDEO_SETTINGS_CHANGED, VideoSettingsChanged);
        }

        public VideoState GetInitial()
        {
            return new VideoState();
        }

        public VideoState Reduce(VideoState old, IAct action)
        {
            if (_dictionary.TryGetValue(action.Code, out var function))
            {
                return function(old, action);
            }
            return old;
        }

        public bool IsApplicable(IAct act)
        {
            return _dictionary.ContainsKey(act.Code);
        }

        /// <summary>
        /// Changes and returns the same instance rather than building a new state.
        /// </summary>
        private VideoState VideoSettingsChanged(VideoState old, IAct act)
        {
            var settingsAct = (VideoSettingsChangedAct)act;
            old.CameraName = settingsAct.CameraName;
            old.IsVideoEnabled = settingsAct.IsVideoEnabled;

            return old;
        }
    }
}
