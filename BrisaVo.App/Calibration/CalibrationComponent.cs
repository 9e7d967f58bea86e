/*
 * Holds an editable list of calibration frames for a device and turns them into the device's
 * sensor calibration. Frames are added directly or as zero frames built from raw data. CopyTo or
 * CreateMxd then apply the whole list through the SDK calibration factory.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Calibration
{
    internal class CalibrationComponent : ICalibrationComponent
    {
        private readonly IList<ICalibrationFrame> _frames;

        public CalibrationComponent(
            IList<ICalibrationFrame> frames
        )
        {
            _frames = frames;
        }

        /// <summary>
        /// Units come from the first frame, so the list must not be empty.
        /// </summary>
        public BrisaVoDataUnits GetUnits()
        {
            return _frames[0].Units;
        }

        public void Add(ICalibrationFrame frame)
        {
            _frames.Add(frame);
        }

        public void AddZero(IDataFrame data)
        {
            // Zero frames are built by a CalibrationFrameFactory resolved from the Di container.
            var calFrame = Di.Get<CalibrationFrameFactory>().CreateZero(data);
            _frames.Add(calFrame);
        }

        public void CopyTo(IMexDevice device)
        {
            device.Settings.Cal = SdkServiceLocator
                .SensorCalibrationFactory()
                .Create(_frames);
        }

        /// <summary>
        /// Applies the calibration to a clone of the device and returns that clone.
        /// </summary>
        public IMexDevice CreateMxd(IMexDevice device)
        {
            var clone = device.Clone();
            CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// Returns the live list, so changes made through it affect later CopyTo calls.
        /// </summary>
        public IList<ICalibrationFrame> GetFrames()
        {
            return _frames;
        }

        public FrameMask GetActiveMask()
        {
            // Only the first Mask frame counts. The result is null when there is none, which
            // GetMax treats as no mask.
            var mask = _frames.FirstOrDefault(x =>
                x.Type == CalibrationFrameType.Mask
            );

            return mask == null
                ? null
                : new FrameMask(mask);
        }
    }
}
