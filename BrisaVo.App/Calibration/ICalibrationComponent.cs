/*
 * Declares calibration operations: reading frames, the active mask and units, adding frames or
 * zero data, and copying the calibration into a device or creating one from it.
 */
using BrisaVo.App.Devices;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using System.Collections.Generic;

namespace BrisaVo.App.Calibration
{
    public interface ICalibrationComponent
    {
        IList<ICalibrationFrame> GetFrames();
        FrameMask GetActiveMask();
        BrisaVoDataUnits GetUnits();
        void Add(ICalibrationFrame frame);
        void AddZero(IDataFrame data);
        void CopyTo(IMexDevice device);
        IMexDevice CreateMxd(IMexDevice device);
    }
}
