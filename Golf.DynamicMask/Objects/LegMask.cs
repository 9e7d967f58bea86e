/*
 * Follows one foot across frames by comparing each new FrameObject with the bounding box kept from
 * the previous one. Match decides whether an object belongs to this leg, and Update or
 * UpdatePitcher6Devices then feeds it in, choosing logic by the app type resolved in the
 * constructor. In the pitcher modes, growth of the box from frame to frame classifies the landing
 * as heel, toe or flat. In the batter modes, a countdown on pressure drops marks when
 * IsMaxPressure turns true.
 */
using System;
using Golf.Bl.Apps.Stores;
using Golf.DynamicMask.Extensions;
using BrisaVo.App.Models;
using BrisaVo.Graph;
using BrisaVo.Graph.Extensions;

namespace Golf.DynamicMask.Objects
{
    public enum LegLanding
    {
        None,
        Heel,
        Toe,
        Flat
    }

    public class LegMask
    {
        /// <summary>
        /// Slack in cells added around the stored bounds when matching the next frame's object.
        /// </summary>
        private const int MaxFrameDelta = 2;
        public int biggestSize;
        public int biggestPressure;
        /// <summary>
        /// Countdown for the batter modes: each frame whose total pressure does not rise lowers it
        /// by one.
        /// </summary>
        public int direction = 3;
        public Point<double> currentCenter;
        public readonly int number;
        private int _currentMinY;
        private int _currentMaxY;
        private int _currentMinX;
        private int _currentMaxX;
        /// <summary>
        /// Pitcher countdown of frames whose pressure did not rise; IsMaxPressure waits until it
        /// reaches 0.
        /// </summary>
        private int _maxPressureChecks = 10;
        public FrameObject currentObject;
        public LegLanding Landing { get; private set; }
        private int _frameCount;
        private int growCounter;
        private IAppCurrent _currentApp;

        public bool IsMaxPressure
        {
            get
            {
                // Any app type other than the three handled here throws.
                switch (_currentApp.Type)
                {
                    case AppCurrentType.PITCHER:
                        {
                            if (_maxPressureChecks > 0) return false;

                            // After ten non-rising frames, the peak counts as reached only once a
                            // landing type has been set.
                            return Landing != LegLanding.None;
                        }
                    case AppCurrentType.BATTERS_PUSHUP:
                    case AppCurrentType.BATTERS_STANDUP:
                        {
                            // True only after exactly three non-rising frames; further drops push
                            // direction below 0, and it reads false again.
                            return direction == 0;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public LegMask(FrameObject obj, int number)
        {
            _currentMinY = obj.minY;
            _currentMinX = obj.minX;
            _currentMaxY = obj.maxY;
            _currentMaxX = obj.maxX;
            currentCenter = obj.GetCenter();
            biggestSize = obj.GetSize();
            this.number = number;
            currentObject = obj;
            // Resolved once here; Update and IsMaxPressure branch on its Type on every call.
            _currentApp = BrisaVo.App.Di.Get<IAppCurrent>();
        }

        public void Update(FrameObject obj)
        {
            switch (_currentApp.Type)
            {
                case AppCurrentType.PITCHER:
                    UpdatePitcher(obj);
                    break;
                case AppCurrentType.BATTERS_STANDUP:
                case AppCurrentType.BATTERS_PUSHUP:
                    UpdateBatters(obj);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void UpdatePitcher6Devices(FrameObject obj)
        {
            _UpdatePitcher6Devices(obj);
        }

        private void UpdateBatters(FrameObject obj)
        {
            var center = obj.GetCenter();
            var size = obj.GetSize();
            var pressure = obj.fullPressure;
            // biggestPressure is overwritten on drops as well, so it holds the previous frame's
            // total, and each frame is compared with the one before it, not with the peak.
            if (pressure > this.biggestPressure)
            {
                this.biggestPressure = pressure;
            }
            else
            {
                direction--;
                this.biggestPressure = pressure;
            }

            if (size > biggestSize)
            {
                biggestSize = size;
            }

            // The stored bounds become the baseline for the next Match call and for the next
            // frame's growth test.
            _currentMinY = obj.minY;
            _currentMinX = obj.minX;
            _currentMaxY = obj.maxY;
            _currentMaxX = obj.maxX;
            this.currentCenter = center;
            this.currentObject = obj;
        }

        private void UpdatePitcher(FrameObject obj)
        {
            var center = obj.GetCenter();
            Process(obj);

            _currentMinY = obj.minY;
            _currentMinX = obj.minX;
            _currentMaxY = obj.maxY;
            _currentMaxX = obj.maxX;
            this.currentCenter = center;
            this.currentObject = obj;
            // Counted after Process, so the first processed frame sees _frameCount 0.
            _frameCount++;
        }

        private void _UpdatePitcher6Devices(FrameObject obj)
        {
            var center = obj.GetCenter();
            ProcessPitcher6Devices(obj);

            _currentMinY = obj.minY;
            _currentMinX = obj.minX;
            _currentMaxY = obj.maxY;
            _currentMaxX = obj.maxX;
            this.currentCenter = center;
            this.currentObject = obj;
            _frameCount++;
        }

        private void Process(FrameObject obj)
        {
            var size = obj.GetSize();
            var pressure = obj.fullPressure;
            if (pressure > this.biggestPressure)
            {
                this.biggestPressure = pressure;
            }
            else
            {
                _maxPressureChecks--;
                this.biggestPressure = pressure;
            }

            if (size > this.biggestSize)
            {
                this.biggestSize = size;
            }

            // Once a landing type is set, it never changes.
            if (Landing != LegLanding.None)
            {
                return;
            }
            // growCounter rises when the right edge moves further right than in the last frame and
            // falls when the left edge moves further left. Both can happen in one frame and cancel
            // out.
            if (obj.maxX > _currentMaxX)
            {
                growCounter++;
            }
            if (obj.minX < _currentMinX)
            {
                growCounter--;
            }

            // Within frames 0..29, more than 5 net right-growths gives Heel and more than 5
            // left-growths gives Toe. In frames 30..59, a counter still within ±5 gives Flat, and
            // after frame 59 the landing stays None. For example, six frames in a row with a wider
            // right edge set Heel on the sixth.
            var windowSize = 5;
            if (_frameCount < 30 && growCounter > windowSize)
            {
                Landing = LegLanding.Heel;
            }
            else if (_frameCount < 30 && growCounter < -windowSize)
            {
                Landing = LegLanding.Toe;
            }
            else if (_frameCount >= 30 && _frameCount < 60 && growCounter <= windowSize && growCounter >= -windowSize)
            {
                Landing = LegLanding.Flat;
            }
        }

        private void ProcessPitcher6Devices(FrameObject obj)
        {
            var size = obj.GetSize();
            var pressure = obj.fullPressure;
            if (pressure > this.biggestPressure)
            {
                this.biggestPressure = pressure;
            }
            else
            {
                _maxPressureChecks--;
                this.biggestPressure = pressure;
            }

            if (size > this.biggestSize)
            {
                this.biggestSize = size;
            }

            if (Landing != LegLanding.None)
            {
                return;
            }
            // Same as Process but with the growth signs swapped, so a right-edge advance counts
            // toward Toe and a left-edge advance counts toward Heel.
            if (obj.maxX > _currentMaxX)
            {
                growCounter--;
            }
            if (obj.minX < _currentMinX)
            {
                growCounter++;
            }

            var windowSize = 5;
            if (_frameCount < 30 && growCounter > windowSize)
            {
                Landing = LegLanding.Heel;
            }
            else if (_frameCount < 30 && growCounter < -windowSize)
            {
                Landing = LegLanding.Toe;
            }
            else if (_frameCount >= 30 && _frameCount < 60 && growCounter <= windowSize && growCounter >= -windowSize)
            {
                Landing = LegLanding.Flat;
            }
        }

        public override string ToString()
        {
            return $"LegMask {number}";
        }

        /// <summary>
        /// Accepts obj when its top or bottom row and its left or right column fall in the leg's
        /// stored range widened by MaxFrameDelta. With stored rows 10..20, the row test uses 8..22.
        /// </summary>
        public bool Match(FrameObject obj)
        {
            // Is any object's line inside leg`s bounds?
            var fits =
                (obj.minY.IsWithinRange(_currentMinY - MaxFrameDelta, _currentMaxY + MaxFrameDelta)
                 || obj.maxY.IsWithinRange(_currentMinY - MaxFrameDelta, _currentMaxY + MaxFrameDelta))
                &&
                (obj.minX.IsWithinRange(_currentMinX - MaxFrameDelta, _currentMaxX + MaxFrameDelta)
                 || obj.maxX.IsWithinRange(_currentMinX - MaxFrameDelta, _currentMaxX + MaxFrameDelta));
            return fits;
        }
    }
}
