/*
 * Formats a stopwatch's elapsed time for display. It shows more decimals the shorter the time and
 * switches to minute or hour clock notation for longer runs.
 */
using System.Diagnostics;
using System.Globalization;

namespace BrisaVo.App.Extensions
{
    public static class StopwatchExtension
    {
        /// <summary>
        /// Keeps roughly two significant digits: 1.234 s prints "1.2" and 0.0123 s prints "0.012".
        /// Below 0.0005 s the full invariant-culture number is returned.
        /// </summary>
        public static string InSeconds(this Stopwatch w)
        {
            var sec = w.Elapsed.TotalSeconds;
            if (sec > 0.5)
            {
                return $"{sec:#0.0}";
            }

            if (sec > 0.05)
            {
                return $"{sec:#0.00}";
            }

            if (sec > 0.005)
            {
                return $"{sec:#0.000}";
            }

            if (sec > 0.0005)
            {
                return $"{sec:#0.0000}";
            }

            return sec.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToShortTime(this Stopwatch w)
        {
            var time = w.Elapsed;
            if (time.TotalSeconds < 60)
            {
                return InSeconds(w) + "s";
            }

            if (time.TotalMinutes < 60)
            {
                // From one minute on, 125 s shows as "02:05".
                return $"{time.Minutes:#00}:{time.Seconds:#00}";
            }

            return $"{time.Hours}:{time.Minutes:#00}:{time.Seconds:#00}";
        }
    }
}
