/*
 * Picks a background colour for a marker label from a fixed palette and pairs it with a foreground
 * colour. The label-aware overload takes the first palette entry that no existing label uses. Once
 * every entry is taken, it falls back to the first entry. Every path ends in the string overload,
 * which sets the foreground from getForegroundColor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Golf.Model
{
    public class ColorPair
    {
        private const string YellowColor = "#ffe119";
        private static IList<string> BackgroundColors { get; } = new List<string>()
        {
            "#d2325b", "#03be5b", "#9cbf15", "#0081d5", "#f58231",
            "#911eb4", "#46f0f0", "#f032e6", "#d2f53c", "#fabebe",
            "#008080", "#e6beff", "#aa6e28", "#fffac8", "#800000",
            "#aaffc3", "#808000", "#ffd8b1", "#000080", "#808080",
            "#FFFFFF", "#000000"
        };
        private static IList<string> ForegroundColors { get; } = new List<string>()
        {
            "#ffffff", "#000000", "#a5a4a4"
        };

        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }

        public static ColorPair GetNextColorPair(IList<MarkerLabel> existingLabels)
        {
            var existing = existingLabels.Select(x => x.Color).ToList();
            // Contains uses exact string equality, so a label coloured "#D2325B" does not count as
            // using "#d2325b".
            return GetNextColorPair(BackgroundColors.FirstOrDefault(x => !existing.Contains(x))
                ?? BackgroundColors.First());
        }

        public static ColorPair GetNextColorPair()
        {
            return GetNextColorPair(BackgroundColors.First());
        }
        public static ColorPair GetNextColorPair(string color)
        {
            return new ColorPair()
            {
                BackgroundColor = color,
                ForegroundColor = getForegroundColor(color),
            };
        }

        /// <summary>
        /// Returns the shared static list itself, so any change a caller makes to it alters the
        /// palette seen by every later call.
        /// </summary>
        public static IList<string> GetBackgroundColors()
        {
            return BackgroundColors;
        }

        public static IList<string> GetForegroundColors()
        {
            return ForegroundColors;
        }

        private static string getForegroundColor(string color)
        {
            // Only a colour string exactly equal to YellowColor gets the second foreground entry;
            // every other input, including null, gets the first.
            return color == YellowColor
                ? ForegroundColors.Skip(1).First()
                : ForegroundColors.First();
        }
    }
}
