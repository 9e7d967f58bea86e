/*
 * The score panel of the baseball sensor grip: the balance between the hands in percent, each in
 * its mask's colour, the lead and power hands' pressure in percent of their calibrated maximum and
 * the distance; while the grip is being calibrated, the time it has run instead.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Golf.Core;
using Golf.Extensions;
using BrisaVo.App.Masks;

namespace Golf.Player.SensorGripBaseballView
{
    public class SensorGripBaseballViewModel : ControlViewModel
    {
        private int _leftRate;
        private int _rightRate;
        private int _leadPercent;
        private int _powerPercent;
        private string _distance;
        private string _calibrationTime;
        private Brush _leftSegmentColor;
        private Brush _rightSegmentColor;
        /// <summary>
        /// Drives both visibilities. It has no property of its own and changes only through
        /// showCalibration.
        /// </summary>
        private bool _isCalibrating;

        public int LeftRate { get => _leftRate; set => SetProperty(ref _leftRate, value); }
        public int RightRate { get => _rightRate; set => SetProperty(ref _rightRate, value); }
        public int LeadPercent { get => _leadPercent; set => SetProperty(ref _leadPercent, value); }
        public int PowerPercent { get => _powerPercent; set => SetProperty(ref _powerPercent, value); }
        public string Distance { get => _distance; set => SetProperty(ref _distance, value); }
        public string CalibrationTime { get => _calibrationTime; set => SetProperty(ref _calibrationTime, value); }
        public Brush LeftSegmentColor { get => _leftSegmentColor; set => SetProperty(ref _leftSegmentColor, value); }
        public Brush RightSegmentColor { get => _rightSegmentColor; set => SetProperty(ref _rightSegmentColor, value); }

        /// <summary>
        /// These are computed, so they raise no notice of their own; showCalibration raises it for
        /// them.
        /// </summary>
        public Visibility ScoreVisibility => (!_isCalibrating).ToVisibility();
        public Visibility CalibrationVisibility => _isCalibrating.ToVisibility();

        public void Setup(DrawnMask leftMask, DrawnMask rightMask)
        {
            LeftSegmentColor = leftMask.Color.ToBrush();
            RightSegmentColor = rightMask.Color.ToBrush();
        }

        public void ShowScore()
        {
            showCalibration(false);
        }

        public void ShowPercent(double leftPercent, double leadPercent, double powerPercent, double distance)
        {
            // Convert.ToInt32 rounds halves to even, so 62.5 gives 62. RightRate is the
            // complement, so LeftRate 62 gives RightRate 38. Nothing clamps the input.
            LeftRate = Convert.ToInt32(leftPercent);
            RightRate = 100 - LeftRate;
            LeadPercent = Convert.ToInt32(leadPercent);
            PowerPercent = Convert.ToInt32(powerPercent);
            // Shows at most one decimal: 12.34 becomes "Distance: 12.3" and 12 becomes "Distance:
            // 12", using the current culture's separator.
            Distance = $"Distance: {distance:0.#}";
        }

        public void ShowCalibration(double sessionTime)
        {
            showCalibration(true);
            // For example, 1.25 seconds is shown as "1.25 s".
            CalibrationTime = sessionTime.ToTimeString();
        }

        private void showCalibration(bool isCalibrating)
        {
            // SetProperty stores the flag and raises the notice under the name ScoreVisibility.
            // CalibrationVisibility is raised only when the flag actually changed, so the
            // ShowScore call made on every frame raises nothing after the first one.
            if (SetProperty(ref _isCalibrating, isCalibrating, nameof(ScoreVisibility)))
                OnPropertyChanged(nameof(CalibrationVisibility));
        }
    }
}
