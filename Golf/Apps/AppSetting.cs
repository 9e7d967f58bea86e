/*
 * Holds the application settings as plain properties and moves them to and from the settings
 * storage resolved from the container, keyed by the string constants. Create reads every key and
 * supplies a default for entries that are missing. Save writes the board, display and recording
 * values; the video fields go through SaveVideo and the microphone index through SaveAudio, so
 * callers choose which group to persist. No instance keeps a reference to the storage; each method
 * resolves it again.
 */
using BrisaVo.App;

namespace Golf.Apps
{
    internal class AppSetting
    {
        /// <summary>
        /// These strings are the storage keys. Renaming one stops earlier stored values from being
        /// found, and Create then falls back to the default it passes for that key.
        /// </summary>
        private const string START_RECORDING_MODE = "START_RECORDING_MODE";
        private const string MIDDLE_SESSION_DURATION_SEC = "MIDDLE_SESSION_DURATION_SEC";
        /// <summary>
        /// The key text differs from the constant name: BoardFlipVertical is stored under
        /// BOARD_ORIENTATION_FLIP and BoardFlipHorizontal under BOARD_ORIENTATION_FLIP_HOR. Keep
        /// these strings unchanged so existing values are still read.
        /// </summary>
        private const string BOARD_FLIP = "BOARD_ORIENTATION_FLIP";
        private const string BOARD_FLIP_HOR = "BOARD_ORIENTATION_FLIP_HOR";
        private const string IS_VIDEO_ENABLED = "IS_VIDEO_ENABLED";
        private const string CAMERA_NAME = "CAMERA_NAME";
        private const string LEFT_BOARD = "LEFT_BOARD";
        private const string AUTO_LOOP = "AUTO_LOOP";
        private const string RIGHT_BOARD = "RIGHT_BOARD";
        private const string LINEAR_BG = "LINEAR_BG";
        private const string DEFAULT_USER_SHIFT_VIDEO_TIME = "DEFAULT_USER_SHIFT_VIDEO_TIME";
        private const string DRAW_2D_MODE = "DRAW_2D_MODE";
        private const string SHOW_PLAYER_COG = "SHOW_PLAYER_COG";
        private const string SHOW_HISTORY_PLAYER_COG = "SHOW_HISTORY_PLAYER_COG";
        private const string SHOW_LEGS_COG = "SHOW_LEGS_COG";
        private const string SHOW_LEGS_COG_LINE = "SHOW_LEGS_COG_LINE";
        private const string SHOW_INSIDE_LEG_COG = "SHOW_INSIDE_LEG_COG";
        private const string SHOW_INSIDE_LEG_COG_LINE = "SHOW_INSIDE_LEG_COG_LINE";
        private const string SHOW_2D = "SHOW_2D";
        private const string MICROPHONE_INDEX = "MICROPHONE_INDEX";

        public bool BoardFlipVertical { get; set; }
        public string CameraName { get; set; }

        /// <summary>
        /// Stored as its integer value and cast back in Create, so renumbering or reordering the
        /// enum changes how stored settings are interpreted.
        /// </summary>
        public StartRecordingMode StartRecordingMode { get; set; }

        public int MiddleSessionDurationSec { get; set; }
        public bool IsVideoEnabled { get; set; }
        public string LeftBoard { get; set; }
        public string RightBoard { get; set; }
        public bool BoardFlipHorizontal { get; set; }
        public bool AutoLoop { get; set; }
        public bool LinearBg { get; set; }
        public int DefaultUserShiftVideoTime { get; set; }
        public int Draw2DMode { get; set; }
        public bool ShowPlayerCoG { get; set; }
        public bool ShowHistoryPlayerCoG { get; set; }
        public bool ShowLegsCoG { get; set; }
        public bool ShowLegsCoGLine { get; set; }
        public bool ShowInsideLegCoG { get; set; }
        public bool ShowInsideLegCoGLine { get; set; }
        public bool Show2D { get; set; }
        public int MicrophoneIndex { get; set; }

        /// <summary>
        /// Builds an instance from storage and fills each property from its key.
        /// </summary>
        public static AppSetting Create()
        {
            var settingsStorage = Di.Get<Repo.Settings.ISettingsStorage>();
            // Each Get passes a key and a default. With nothing stored, for example,
            // MiddleSessionDurationSec is 4, IsVideoEnabled true, AutoLoop false, Draw2DMode 1 and
            // StartRecordingMode the enum value 0. CameraName, LeftBoard and RightBoard use the
            // overload without a default, so their value for a missing key is whatever that
            // overload returns.
            return new AppSetting
            {
                StartRecordingMode = (StartRecordingMode)settingsStorage.Get(START_RECORDING_MODE, 0),
                MiddleSessionDurationSec = settingsStorage.Get(MIDDLE_SESSION_DURATION_SEC, 4),
                BoardFlipVertical = settingsStorage.Get(BOARD_FLIP, false),
                BoardFlipHorizontal = settingsStorage.Get(BOARD_FLIP_HOR, false),
                IsVideoEnabled = settingsStorage.Get(IS_VIDEO_ENABLED, true),
                CameraName = settingsStorage.Get(CAMERA_NAME),
                LeftBoard = settingsStorage.Get(LEFT_BOARD),
                RightBoard = settingsStorage.Get(RIGHT_BOARD),
                AutoLoop = settingsStorage.Get(AUTO_LOOP, false),
                LinearBg = settingsStorage.Get(LINEAR_BG, true),
                Draw2DMode = settingsStorage.Get(DRAW_2D_MODE, 1),
                ShowPlayerCoG = settingsStorage.Get(SHOW_PLAYER_COG, true),
                ShowHistoryPlayerCoG = settingsStorage.Get(SHOW_HISTORY_PLAYER_COG, false),
                ShowLegsCoG = settingsStorage.Get(SHOW_LEGS_COG, true),
                ShowLegsCoGLine = settingsStorage.Get(SHOW_LEGS_COG_LINE, true),
                ShowInsideLegCoG = settingsStorage.Get(SHOW_INSIDE_LEG_COG, true),
                ShowInsideLegCoGLine = settingsStorage.Get(SHOW_INSIDE_LEG_COG_LINE, true),
                Show2D = settingsStorage.Get(SHOW_2D, true),
                DefaultUserShiftVideoTime = settingsStorage.Get(DEFAULT_USER_SHIFT_VIDEO_TIME, 0),
                MicrophoneIndex = settingsStorage.Get(MICROPHONE_INDEX, 0)
            };
        }

        /// <summary>
        /// Writes the general group only. IsVideoEnabled, CameraName, DefaultUserShiftVideoTime and
        /// MicrophoneIndex are not written here, so changes to them are persisted only by SaveVideo
        /// or SaveAudio. MiddleSessionDurationSec is written here even though it is a timing value.
        /// </summary>
        public void Save()
        {
            var settingsStorage = Di.Get<Repo.Settings.ISettingsStorage>();
            // The enum is written as an int to match the int default that Create reads and casts
            // back.
            settingsStorage.Set(START_RECORDING_MODE, (int)StartRecordingMode);
            settingsStorage.Set(MIDDLE_SESSION_DURATION_SEC, MiddleSessionDurationSec);
            settingsStorage.Set(BOARD_FLIP, BoardFlipVertical);
            settingsStorage.Set(BOARD_FLIP_HOR, BoardFlipHorizontal);
            settingsStorage.Set(RIGHT_BOARD, RightBoard);
            settingsStorage.Set(LEFT_BOARD, LeftBoard);
            settingsStorage.Set(AUTO_LOOP, AutoLoop);
            settingsStorage.Set(LINEAR_BG, LinearBg);
            settingsStorage.Set(DRAW_2D_MODE, Draw2DMode);
            settingsStorage.Set(SHOW_PLAYER_COG, ShowPlayerCoG);
            settingsStorage.Set(SHOW_HISTORY_PLAYER_COG, ShowHistoryPlayerCoG);
            settingsStorage.Set(SHOW_LEGS_COG, ShowLegsCoG);
            settingsStorage.Set(SHOW_LEGS_COG_LINE, ShowLegsCoGLine);
            settingsStorage.Set(SHOW_INSIDE_LEG_COG, ShowInsideLegCoG);
            settingsStorage.Set(SHOW_INSIDE_LEG_COG_LINE, ShowInsideLegCoGLine);
            settingsStorage.Set(SHOW_2D, Show2D);
        }

        /// <summary>
        /// Persists only the three video values: the enable flag, the camera name and the default
        /// shift time. Call it after changing any of them, since Save skips them.
        /// </summary>
        public void SaveVideo()
        {
            var settingsStorage = Di.Get<Repo.Settings.ISettingsStorage>();
            settingsStorage.Set(IS_VIDEO_ENABLED, IsVideoEnabled);
            settingsStorage.Set(CAMERA_NAME, CameraName);
            settingsStorage.Set(DEFAULT_USER_SHIFT_VIDEO_TIME, DefaultUserShiftVideoTime);
        }

        /// <summary>
        /// Persists only MicrophoneIndex; neither Save nor SaveVideo writes it.
        /// </summary>
        public void SaveAudio()
        {
            var settingsStorage = Di.Get<Repo.Settings.ISettingsStorage>();
            settingsStorage.Set(MICROPHONE_INDEX, MicrophoneIndex);
        }
    }
}
