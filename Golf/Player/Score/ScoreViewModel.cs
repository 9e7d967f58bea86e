/*
 * Holds the bindable values of the score panel and turns raw numbers into display text.
 * ShowPercent splits a left-side percentage into two whole rates and formats the angles and
 * distance. Setup colours the two segments from mask colours. Both take a flip flag that swaps
 * left and right, so both must get the same flag to keep colours and numbers on the same side.
 */
using Golf.Acts;
using Golf.Apps;
using Golf.Core;
using Golf.Extensions;
using Golf.Repo;
using BrisaVo.App;
using BrisaVo.App.Masks;
using System;
using static System.Convert;
using System.Windows.Media;

namespace Golf.Player.Score
{
    public class ScoreViewModel : ControlViewModel
    {
        private int _rightRate;
        public int RightRate
        {
            get { return _rightRate; }
            set { SetProperty(ref _rightRate, value); }
        }

        private int _leftRate;
        public int LeftRate
        {
            get { return _leftRate; }
            set { SetProperty(ref _leftRate, value); }
        }

        private string _leftAngle;
        public string LeftAngle
        {
            get { return _leftAngle; }
            set { SetProperty(ref _leftAngle, value); }
        }

        private string _rightAngle;
        public string RightAngle
        {
            get { return _rightAngle; }
            set { SetProperty(ref _rightAngle, value); }
        }

        private string _distance;
        public string Distance
        {
            get { return _distance; }
            set { SetProperty(ref _distance, value); }
        }


        private Brush _rightSegmentColor;
        public Brush RightSegmentColor
        {
            get { return _rightSegmentColor; }
            set { SetProperty(ref _rightSegmentColor, value); }
        }

        private Brush _leftSegmentColor;
        public Brush LeftSegmentColor
        {
            get { return _leftSegmentColor; }
            set { SetProperty(ref _leftSegmentColor, value); }
        }

        public void ShowPercent(double rate, bool flip, double rightAngle, double leftAngle, double distance)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even. So 37.6
            // becomes 38, giving LeftRate 38 and RightRate 62, or 62 and 38 when flipped; the two
            // always sum to 100.
            var roundedRate = ToInt32(rate);
            LeftRate = flip ? 100 - roundedRate : roundedRate;
            RightRate = flip ? roundedRate : 100 - roundedRate;
            // Each angle is shown as 180 minus its value, and a flip moves the right angle to the
            // left label; leftAngle 100 without flip shows "80°".
            LeftAngle = $"{180 - (flip ? rightAngle: leftAngle)}°";
            RightAngle = $"{180 - (flip ? leftAngle : rightAngle)}°";
            // The value is split by 12: 30 gives (30 - 6) / 12 = 2 and a remainder of 6, shown as
            // "Distance: 2′ 6″". A fraction stays in the second part, so 30.5 shows 6.5.
            Distance = $"Distance: {(distance - (distance % 12)) / 12}′ {distance % 12}″";
        }

        public void Setup(DrawnMask leftMask, DrawnMask rightMask, bool flip)
        {
            var l = leftMask.Color.ToBrush();
            var r = rightMask.Color.ToBrush();
            RightSegmentColor = flip ? l : r;
            LeftSegmentColor = flip ? r : l;
        }
    }
}
