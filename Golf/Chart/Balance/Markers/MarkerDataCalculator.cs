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
        public IList<LinePaintModel> CalcMarkers(IList<Marker> markers, IFormulaFrame[] times, ChartSizes sizes,
            double visibleDurationSec)
        {
            var scaleX = CalcScaleX(sizes, visibleDurationSec);
            return markers.Select((x) => ParseMarker(times, x, sizes, scaleX)).Where(x => x != null).ToList();
        }

        public IList<RectanglePaintModel> CalcCropAreas(IList<Marker> markers, IFormulaFrame[] times, ChartSizes sizes,
            double visibleDurationSec)
        {
            var scaleX = CalcScaleX(sizes, visibleDurationSec);
            return markers.Where(x => x.Label.IsCrop).Select((x) => ParseCropMarker(times, x, sizes, scaleX))
                .Where(x => x != null).ToList();
        }

        private double CalcScaleX(ChartSizes sizes, double visibleDurationSec)
        {
            return sizes.Work.Width / visibleDurationSec;
        }

        private RectanglePaintModel ParseCropMarker(IFormulaFrame[] times, Marker marker, ChartSizes sizes, double scaleX)
        {
            if (marker.Label.Name == MarkerLabel.StartCrop)
            {
                return ParseStartCropMarker(times, marker, sizes, scaleX);
            }

            return ParseFinishCropMarker(times, marker, sizes, scaleX);
        }

        private RectanglePaintModel ParseStartCropMarker(IFormulaFrame[] times, Marker marker, ChartSizes sizes, double scaleX)
        {
            var sessionTime = marker.TimeInSeconds;
            if (sessionTime < times.First().SessionTime) return null;

            var color = marker.Label.Color.ConvertToColor();
            if (sessionTime > times.Last().SessionTime)
            {
                return new RectanglePaintModel(sizes.Work.Left, sizes.Work.Top, sizes.Work.Width, sizes.Work.Height, color);
            }

            var closestTime = FindClosestTime(times, sessionTime);
            var width = (closestTime - times[0].SessionTime) * scaleX;
            return new RectanglePaintModel(sizes.Work.Left, sizes.Work.Top, width, sizes.Work.Height, color);
        }

        private RectanglePaintModel ParseFinishCropMarker(IFormulaFrame[] times, Marker marker, ChartSizes sizes, double scaleX)
        {
            var sessionTime = marker.TimeInSeconds;
            if (sessionTime > times.Last().SessionTime) return null;

            var color = marker.Label.Color.ConvertToColor();
            if (sessionTime < times.First().SessionTime)
            {
                return new RectanglePaintModel(sizes.Work.Left, sizes.Work.Top, sizes.Work.Width, sizes.Work.Height, color);
            }

            var closestTime = FindClosestTime(times, sessionTime);
            var width = (closestTime - times[0].SessionTime) * scaleX;
            return new RectanglePaintModel(sizes.Work.Left + width, sizes.Work.Top, sizes.Work.Width - width, sizes.Work.Height, color);
        }

        private LinePaintModel ParseMarker(IFormulaFrame[] times, Marker marker, ChartSizes sizes, double scaleX)
        {
            var sessionTime = marker.TimeInSeconds;
            if (sessionTime < times.First().SessionTime || sessionTime > times.Last().SessionTime) return null;

            var color = ColorPair.GetNextColorPair(marker.Label.Color);
            var backgroundColor =
                ColorConverter.ConvertFromString(color.BackgroundColor);
            if (backgroundColor == null) return null;
            var foregroundColor =
                ColorConverter.ConvertFromString(color.ForegroundColor);
            if (foregroundColor == null) return null;
            var closestTime = FindClosestTime(times, sessionTime);
            var x = sizes.Work.Left + ((closestTime - times[0].SessionTime) * scaleX);

            return new LinePaintModel(x, sizes.Work.Top, x, sizes.Work.Bottom, (Color)backgroundColor, marker.Label.Name,
                sessionTime.ToTimeString(), marker.Id, (Color)foregroundColor);
        }

        private double FindClosestTime(IFormulaFrame[] times, double timeInSessionSec)
        {
            if (times.Length < 2) return times[0].SessionTime;
            int left = 0, right = times.Length - 1;
            while (left < right)
            {
                var middle = left + ((right - left) / 2);
                var actualTime = times[middle].SessionTime;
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

            return times[right].SessionTime;
        }
    }
}
