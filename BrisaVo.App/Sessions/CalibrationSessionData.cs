/*
 * Provides a read-only session view over a sensor calibration. Its frames are the calibration
 * frames of one type, chosen through FilterFrames. Frame size comes from the calibration, and the
 * device is an empty placeholder of that size. The constructor starts with a full-frame selection,
 * adds heal and active masks from the calibration, and then filters to OFFSET frames if any exist.
 * Adding frames, removing a single frame and clearing all throw, and both Copy overloads build a
 * fresh instance from the same calibration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;



namespace BrisaVo.App.Sessions
{
    public class CalibrationSessionData : ISessionData
    {
        private readonly List<IDataFrame> _frames = new List<IDataFrame>();

        /// <summary>
        /// Reports the units of the first frame, or Pressure when the filter left no frames.
        /// </summary>
        public BrisaVoDataUnits Units 
        {
            get
            {
                if (!_frames.Any())
                    return BrisaVoDataUnits.Pressure;

                return _frames.First().Units;
            }
        }

        public int FramesCount
        {
            get { return _frames.Count; }
        }

        public IMexDevice Device 
        {
            get;
        }

        public string Comments
        {
            get;
            set;
        }

        public Size FrameSize
        {
            get { return Cal.Size; }
        }

        public string Name
        {
            get;
            set;
        }

        public string SdkVersion
        {
            get;
        }

        public IDeviceInfo DeviceInfo
        {
            get;
        }

        public string DeviceSn
        {
            get;
        }

        public string FirmwareVersion
        {
            get;
        }

        public DrawnMaskCollection Selections
        {
            get;
        }

        /// <summary>
        /// Set only by FilterFrames, so it always names the filter behind the current frame list.
        /// </summary>
        public CalibrationFrameType FilterFrameType
        {
            get;
            private set;
        }

        public ISensorCalibration Cal
        {
            get;
        }

        public CalibrationSessionData(ISensorCalibration cal)
        {
            this.Cal = cal;
            this.Device = new DeviceEmpty(cal.Size);
            this.DeviceSn = "N/A";
            this.FirmwareVersion = "N/A";
            this.SdkVersion = SdkConfig.Version;
            this.Selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(this.FrameSize));
            List<CalibrationFrameType> frameTypes = (
                from x in cal.GetCalFrames()
                select x.Type).Distinct<CalibrationFrameType>().ToList<CalibrationFrameType>();
            // OFFSET is preferred; otherwise the first type in calibration order is used. With no
            // calibration frames at all, the enum's default value is used.
            CalibrationFrameType frameType = (frameTypes.Contains(CalibrationFrameType.OFFSET) ? CalibrationFrameType.OFFSET : frameTypes.FirstOrDefault());
            this.ProcessCalibrationFrames(cal, frameType);
        }

        private void ProcessCalibrationFrames(ISensorCalibration cal, CalibrationFrameType frameType)
        {
            this.UpdateSelections(cal);
            this.FilterFrames(frameType);
        }

        private void UpdateSelections(ISensorCalibration cal)
        {
            // Existing heal and active masks are removed first so that each of these names is
            // present only once after the update.
            this.Selections.Remove(this.Selections.GetByName(DrawnMask.HEAL_MASK));
            this.Selections.Remove(this.Selections.GetByName(DrawnMask.ACTIVE_MASK));
            if (cal.HealMask != null)
            {
                // Each mask takes the collection's next color, so the heal mask gets its color
                // before the active mask does.
                this.Selections.Add(new DrawnMask(cal.HealMask, this.Selections.GetNextColor(), DrawnMask.HEAL_MASK));
            }
            else
            {
                // When the calibration has no heal mask, a FrameMask of the calibration size is
                // used instead; the active mask below follows the same rule.
                this.Selections.Add(new DrawnMask(new FrameMask(cal.Size), this.Selections.GetNextColor(), DrawnMask.HEAL_MASK));
            }
            if (cal.ActiveMask != null)
            {
                this.Selections.Add(new DrawnMask(cal.ActiveMask, this.Selections.GetNextColor(), DrawnMask.ACTIVE_MASK));
                return;
            }
            this.Selections.Add(new DrawnMask(new FrameMask(cal.Size), this.Selections.GetNextColor(), DrawnMask.ACTIVE_MASK));
        }

        public void RemoveFrame(int index)
        {
            // Single-frame removal, Clear and AddFrame are rejected, because the frames come only
            // from the calibration.
            throw new InvalidOperationException();
        }

        public void Clear()
        {
            throw new InvalidOperationException();
        }

        public IDataFrame GetFrame(int frameNumber)
        {
            return this._frames[frameNumber];
        }

        /// <summary>
        /// Both ends of the range are inclusive, so From 2 and To 4 returns frames 2, 3 and 4. An
        /// index outside the list throws from the List indexer.
        /// </summary>
        public IList<IDataFrame> GetFrames(Models.Range range)
        {
            List<IDataFrame> dataFrames = new List<IDataFrame>();
            for (int i = range.From; i <= range.To; i++)
            {
                dataFrames.Add(this._frames[i]);
            }
            return dataFrames;
        }

        /// <summary>
        /// The range is ignored, and the copy holds the default filter rather than the current one.
        /// </summary>
        public ISessionData Copy(Models.Range range)
        {
            return new CalibrationSessionData(this.Cal);
        }

        public IDataFrameInfo GetFrameInfo(int frameNumber)
        {
            return this._frames[frameNumber];
        }

        public void AddFrame(IDataFrame frame)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The range is clamped first. With 5 frames, a range of -1..9 becomes 0..4 and removes all
        /// 5. On an empty list, To becomes -1, so the count is 0 and nothing is removed. Removed
        /// frames come back on the next FilterFrames call.
        /// </summary>
        public virtual void RemoveRange(Models.Range range)
        {
            if (range.From < 0)
            {
                range.From = 0;
            }
            if (range.To >= this.FramesCount)
            {
                range.To = this.FramesCount - 1;
            }
            this._frames.RemoveRange(range.From, range.To - range.From + 1);
        }

        /// <summary>
        /// Every frame must be a CalibrationFrame or the cast throws. With no frames the result is
        /// double.MinValue.
        /// </summary>
        public double GetMaxPsi()
        {
            double maxPsi = double.MinValue;
            this._frames.ForEach((IDataFrame x) =>
            {
                CalibrationFrame calibrationFrame = (CalibrationFrame)x;
                if (calibrationFrame.Psi > maxPsi)
                {
                    maxPsi = calibrationFrame.Psi;
                }
            });
            return maxPsi;
        }

        /// <summary>
        /// Returns the distinct types in ascending enum order, which can differ from the order the
        /// constructor uses to pick its default.
        /// </summary>
        public List<CalibrationFrameType> GetFrameTypes()
        {
            return (
                from x in (
                    from x in this.Cal.GetCalFrames()
                    select x.Type).Distinct<CalibrationFrameType>()
                orderby x
                select x).ToList<CalibrationFrameType>();
        }

        /// <summary>
        /// NONE keeps every frame. The list is rebuilt from the calibration each time, which undoes
        /// any earlier RemoveRange.
        /// </summary>
        public void FilterFrames(CalibrationFrameType frameType)
        {
            this.FilterFrameType = frameType;
            this._frames.Clear();
            foreach (ICalibrationFrame calFrame in this.Cal.GetCalFrames())
            {
                if (frameType != CalibrationFrameType.NONE && calFrame.Type != frameType)
                {
                    continue;
                }
                this._frames.Add(calFrame);
            }
        }

        /// <summary>
        /// The condition is ignored, as with the range overload.
        /// </summary>
        public ISessionData Copy(Func<IDataFrame, bool> condition)
        {
            return new CalibrationSessionData(this.Cal);
        }
    }
}
