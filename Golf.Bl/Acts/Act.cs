/*
 * Act wraps a single string code and is used as the identifier of an app act. Its constants list
 * the known codes, and the implicit conversion from string lets those constants be passed wherever
 * an Act is expected. Equality and hashing use only Code, compared ordinally and case-sensitively.
 * A default Act has a null Code, so ToString returns null and the hash is 0.
 */
using System;

using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Acts
{
    public struct Act : _Acts_.IAct, IEquatable<string>
    {
        /// <summary>
        /// These are const, so they are compile-time constants that can be used as switch case
        /// labels, and their values are copied into any assembly that references them at compile
        /// time.
        /// </summary>
        public const string SESSION_WAS_LOADED = "SESSION_WAS_LOADED";
        public const string SETTINGS_PACK_CHANGED = "SETTINGS_PACK_CHANGED";
        public const string RECORDING_STARTED = "RECORDING_STARTED";
        public const string PALETTE_CHANGED = "PALETTE_CHANGED";
        public const string SESSION_WAS_SAVED = "SESSION_WAS_SAVED";
        public const string MXD_FILE_WAS_CHANGED = "MXD_FILE_WAS_CHANGED";
        public const string DEVICE_CONNECTED = "DEVICE_CONNECTED";
        public const string DEVICE_DISCONNECTED = "DEVICE_DISCONNECTED";
        public const string PLAYER_STOPPED = "PLAYER_STOPPED";
        public const string APP_SETTINGS_CHANGED = "APP_SETTINGS_CHANGED";
        public const string STUDENT_SELECTED = "STUDENT_SELECTED";
        public const string AUTO_START_SIGNAL = "AUTO_START_SIGNAL";
        public const string AUTO_STOP_SIGNAL = "AUTO_STOP_SIGNAL";
        public const string CALIBRATION_START_SIGNAL = "CALIBRATION_START_SIGNAL";
        public const string CALIBRATION_STOP_SIGNAL = "CALIBRATION_STOP_SIGNAL";
        public const string SESSION_WAS_CROPPED = "SESSION_WAS_CROPPED";
        public const string BOARD_FLIP_CHANGED = "BOARD_FLIP_CHANGED";
        public const string VIDEO_SETTINGS_CHANGED = "VIDEO_SETTINGS_CHANGED";

        /// <summary>
        /// These are static readonly, so they are read at run time and cannot be switch case
        /// labels. Match them with Is, Equals or == instead.
        /// </summary>
        public static readonly string START_RECORDING = "START_RECORDING";
        public static readonly string START_REPLAY = "START_REPLAY";
        public static readonly string KEYBOARD_TOGGLE_RECORDING = "KEYBOARD_TOGGLE_RECORDING";
        public static readonly string STOP_PLAYER = "STOP_PLAYER";
        public static readonly string DRAW_PREV = "DRAW_PREV";
        public static readonly string DRAW_NEXT = "DRAW_NEXT";
        public static readonly string REPLAY_SPEED_CHANGED = "REPLAY_SPEED_CHANGED";
        public static readonly string CHANGED_CURRENT_FRAME = "CHANGED_CURRENT_FRAME";
        public static readonly string FLIP_BOARD_HORIZONTALLY = "FLIP_BOARD_HORIZONTALLY";
        public static readonly string FLIP_BOARD_VERTICALLY = "FLIP_BOARD_VERTICALLY";
        public static readonly string REDRAW = "REDRAW";
        public static readonly string CROP = "CROP";
        public static readonly string ADD_NEXT_MARKER = "ADD_NEXT_MARKER";
        public static readonly string ADD_IMPACT_MARKER = "ADD_IMPACT_MARKER";
        public static readonly string ADD_CLICK_MARKER = "ADD_CLICK_MARKER";
        public static readonly string ADD_TOP_MARKER = "ADD_TOP_MARKER";
        public static readonly string ADD_HORIZONTAL_MARKER = "ADD_HORIZONTAL_MARKER";
        public static readonly string IMPACT_KEY_PRESSED = "IMPACT_KEY_PRESSED";
        public static readonly string ADD_CROP_MARKER = "ADD_CROP_MARKER";
        public static readonly string MARKER_KEY_PRESSED = "MARKER_KEY_PRESSED";
        public static readonly string CROP_MARKER_ADDED = "CROP_MARKER_ADDED";
        public static readonly string CROP_MARKERS_REMOVED = "CROP_MARKERS_REMOVED";
        public static readonly string MARKER_WERE_CHANGED = "MARKER_WERE_CHANGED";
        public static readonly string CHART_VISIBLE_DURATION_CHANGED = "CHART_VISIBLE_DURATION_CHANGED";
        public static readonly string CHART_CHANGE_ZOOM = "CHART_CHANGE_ZOOM";
        public static readonly string CHART_CHANGE_SCALE_Y = "CHART_CHANGE_SCALE_Y";
        public static readonly string CHART_CHANGE_TYPE_CHART = "CHART_CHANGE_TYPE_CHART";
        public static readonly string CHART_BALANCE_TARGET_WERE_CHANGED = "CHART_BALANCE_TARGET_WERE_CHANGED";
        public static readonly string CHART_RESIZE = "CHART_RESIZE";
        public static readonly string SHOW_FORM = "SHOW_FORM";
        public static readonly string SHOW_PORT_SETTINGS = "SHOW_PORT_SETTINGS";
        public static readonly string SHOW_DEVELOPER_SETTINGS = "SHOW_DEVELOPER_SETTINGS";
        public static readonly string SHOW_SESSION_PROPERTY_GRID = "SHOW_SESSION_PROPERTY_GRID";
        public static readonly string SHOW_PLAYER_SETTINGS = "SHOW_PLAYER_SETTINGS";
        public static readonly string SHOW_APP_SETTINGS = "SHOW_APP_SETTINGS";
        public static readonly string CHANGE_MODE = "CHANGE_MODE";
        public static readonly string CHANGE_MODE_COMPLETED = "CHANGE_MODE_COMPLETED";
        public static readonly string SAVE_SETTINGS_TO_CURRENT_DEVICE = "SAVE_SETTINGS_TO_CURRENT_DEVICE";
        public static readonly string WINDOW_PROPORTION_CHANGED = "WINDOW_PROPORTION_CHANGED";
        /// <summary>
        /// The field name lacks the underscore that its code string "APP_CLOSING" has, so anything
        /// matching on the raw text must use the value, not the field name.
        /// </summary>
        public static readonly string APPCLOSING = "APP_CLOSING";

        /// <summary>
        /// Code is the only state of the struct, so every equality check and the hash depend on it
        /// alone.
        /// </summary>
        public string Code { get; }

        public Act(string code)
        {
            Code = code;
        }

        public override string ToString()
        {
            return Code;
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive and treats two nulls as equal, so two
        /// default Acts compare equal.
        /// </summary>
        public bool Equals(Act other)
        {
            return string.Equals(Code, other.Code);
        }

        /// <summary>
        /// Overload resolution picks Equals(string) here, because the argument is typed as string,
        /// so this compares Code directly with the text.
        /// </summary>
        public bool Is(string other)
        {
            return Equals(other);
        }

        /// <summary>
        /// String == is ordinal and case-sensitive. For example, "REDRAW" matches Act.REDRAW but
        /// "redraw" does not, and a null Code equals a null argument.
        /// </summary>
        public bool Equals(string other)
        {
            return Code == other;
        }

        /// <summary>
        /// Only a boxed Act can match. A string passed as object fails the Act type test and
        /// returns false even when its text equals Code, unlike Equals(string).
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            return obj is Act && Equals((Act) obj);
        }

        /// <summary>
        /// A null Code gives 0, which keeps the hash consistent with Equals treating two null codes
        /// as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (Code != null ? Code.GetHashCode() : 0);
        }

        /// <summary>
        /// Any string converts without validation, so an unknown or null code still yields an Act.
        /// </summary>
        public static implicit operator Act(string code)
        {
            return new Act(code);
        }
    }
}
