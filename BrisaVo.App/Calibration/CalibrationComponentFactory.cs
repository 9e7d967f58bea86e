/*
 * Builds calibration components from a device's calibration or from a frame list.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Extensions;
using BrisaVo.App.Devices;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.App.Calibration
{
    public class CalibrationComponentFactory
    {
        public static ICalibrationComponent Create(IMexDevice device)
        {
            return Create(device.Settings.Cal.GetCalFrames());
        }

        public static ICalibrationComponent Create(
            IList<ICalibrationFrame> frames)
        {
            // Each frame is cloned, so edits to the component stay apart from the source frames
            // until CopyTo writes them to a device.
            return new CalibrationComponent(frames.Select(x => (ICalibrationFrame)x.Clone()).ToIList());
        }
    }
}
