/*
 * Converts markers into paint models on the chart's time axis. Both public entry points compute
 * the same pixels-per-second scale and snap each marker's time to a frame time with
 * FindClosestTime. Markers whose time falls outside the frames yield null and are filtered out.
 * Crop markers become shaded rectangles, and all markers become vertical lines with a header.
 */
using System.Collections.Generic;
using Golf.Bl.Formula;
using Golf.Extensions;
using Golf.Model;
using Golf.Paint;
using System.Windows.Media;
using System.Linq;
using System.Windows;

namespace Golf.Chart.Balance.Markers
{
    public class MarkerDataCalculator
    {
        /// <summary>
        /// Every marker, crop or not, gets a line here, so crop markers get both a line and a
        /// shaded area.
        /// </summary>
        public IList<LinePaintModel> CalcMarkers(IList<Marker> markers, IFormulaFrame[] frames, ChartSizes sizes,
            double visibleDurationSec)
        {
            var scaleX = CalcScaleX(sizes, visibleDurationSec);
            return markers.Select((x) => ParseMarker(frames, x, sizes, scaleX)).Where(x => x != null).ToList();
        }

        public IList<RectanglePaintModel> CalcCropAreas(IList<Marker> markers, IFormulaFrame[] frames, ChartSizes sizes,
            double visibleDurationSec)
        {
            var scaleX = CalcScaleX(sizes, visibleDurationSec);
            return markers.Where(x => x.Label.IsCrop).Select((x) => ParseCropMarker(frames, x, sizes, scaleX))
                .Where(x => x != null).ToList();
        }

        private double CalcScaleX(ChartSizes sizes, double visibleDurationSec)
        {
            return sizes.Work.Width / visibleDurationSec;
        }

        /// <summary>
        /// Any crop label other than StartCrop is treated as a finish crop.
        /// </summary>
        private RectanglePaintModel ParseCropMarker(IFormulaFrame[] frames, Marker marker, ChartSizes sizes, double scaleX)
        {
            if (marker.Label.Name == MarkerLabel.StartCrop)
            {
                return ParseStartCropMarker(frames, marker, sizes, scaleX);
            }

            return ParseFinishCropMarker(frames, marker, sizes, scaleX);
        }

        /// <summary>
        /// Shades from the left edge up to the marker. A start time before the first frame yields
        /// nothing, and one after the last frame shades the whole area.
        /// </summary>
        private RectanglePaintModel ParseStartCropMarker(IFormulaFrame[] frames, Marker marker, ChartSizes sizes, double scaleX)
        {
            var sessionTime = marker.TimeInSeconds;
            if (sessionTime < frames.First().SessionTime) return null;

            var color = marker.Label.Color.ConvertToColor();
            if (sessionTime > frames.Last().SessionTime)
            {
                return new RectanglePaintModel(sizes.Work.Left, sizes.Work.Top, sizes.Work.Width, sizes.Work.Height, color);
            }

            var closestTime = FindClosestTime(frames, sessionTime);
            var width = (closestTime - frames[0].SessionTime) * scaleX;
            return new RectanglePaintModel(sizes.Work.Left, sizes.Work.Top, width, sizes.Work.Height, color);
        }

        /// <summary>
        /// Shades from the marker to the right edge: Left is moved right by width and the width
        /// shrinks by the same amount. A finish before the first frame shades everything.
        /// </summary>
        private RectanglePaintModel ParseFinishCropMarker(IFormulaFrame[] frames, Marker marker, ChartSizes sizes, double scaleX)
        {
            var sessionTime = marker.TimeInSeconds;
            if (sessionTime > frames.Last().SessionTime) return null;

            var color = marker.Label.Color.ConvertToColor();
            if (sessionTime < frames.First().SessionTime)
            {
                return new RectanglePaintModel(sizes.Work.Left, sizes.Work.Top, sizes.Work.Width, sizes.Work.Height, color);
            }

            var closestTime = FindClosestTime(frames, sessionTime);
            var width = (closestTime - frames[0].SessionTime) * scaleX;
            return new RectanglePaintModel(sizes.Work.Left + width, sizes.Work.Top, sizes.Work.Width - width, sizes.Work.Height, color);
        }

        /// <summary>
        /// Returns null when the time is outside the frames or either color converts to null.
        /// </summary>
        private LinePaintModel ParseMarker(IFormulaFrame[] frames, Marker marker, ChartSizes sizes, double scaleX)
        {
            var sessionTime = marker.TimeInSeconds;
            if (sessionTime < frames.First().SessionTime || sessionTime > frames.Last().SessionTime) return null;

            var color = ColorPair.GetNextColorPair(marker.Label.Color);
            var backgroundColor =
                ColorConverter.ConvertFromString(color.BackgroundColor);
            if (backgroundColor == null) return null;
            var foregroundColor =
                ColorConverter.ConvertFromString(color.ForegroundColor);
            if (foregroundColor == null) return null;
            var closestTime = FindClosestTime(frames, sessionTime);
            // The line sits at the snapped frame time, while the header text shows the marker's
            // own unsnapped time.
            var x = sizes.Work.Left + ((closestTime - frames[0].SessionTime) * scaleX);

            return new LinePaintModel(x, sizes.Work.Top, x, sizes.Work.Bottom, (Color)backgroundColor, marker.Label.Name,
                sessionTime.ToTimeString(), marker.Id, (Color)foregroundColor);
        }

        /// <summary>
        /// Binary search that relies on frames being in ascending SessionTime order, and it returns
        /// an exact match when one is hit. Otherwise it returns frames[right] where the search
        /// stops. For times 0,10,20 and target 19 the search ends at left=right=2, giving 20. For
        /// 0,10,20,30 and target 19 it ends with right=1, giving 10.
        /// </summary>
        private double FindClosestTime(IFormulaFrame[] frames, double timeInSessionSec)
        {
            if (frames.Length < 2) return frames[0].SessionTime;
            int left = 0, right = frames.Length - 1;
            while (left < right)
            {
                var middle = left + ((right - left) / 2);
                var actualTime = frames[middle].SessionTime;
                if (actualTime > timeInSessionSec)
                {
                    right = middle - 1;
                }
                else if (actualTime < timeInSessionSec)
                {
                    left = middle + 1;
                }
                else
                {
                    return actualTime;
                }
            }

            return frames[right].SessionTime;
        }
    }
}
