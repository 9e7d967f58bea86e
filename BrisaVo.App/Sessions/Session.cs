/*
 * Declares session data made of frames with their units, frame size, device, device info and drawn
 * selections, and operations to read frames by number or range, copy, add and remove them. A
 * session store accepts frames or another store and exposes two data views, Data and DataRaw.
 */
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using System.Collections.Generic;
using System.Drawing;

namespace BrisaVo.App.Sessions
{
    public interface ISessionData
    {
        BrisaVoDataUnits Units { get; }
        int FramesCount { get; }
        IMexDevice Device { get; }
        string Comments { get; set; }
        Size FrameSize { get; }
        string Name { get; set; }
        string SdkVersion { get; }
        IDeviceInfo DeviceInfo { get; }
        DrawnMaskCollection Selections { get; }

        IDataFrame GetFrame(int frameNo);
        IList<IDataFrame> GetFrames(Range range);


        ISessionData Copy(Range range);
        /// <summary>
        /// Selects frames with a predicate instead of a range.
        /// </summary>
        ISessionData Copy(System.Func<IDataFrame, bool> condition);
        IDataFrameInfo GetFrameInfo(int frameNo);
        void AddFrame(IDataFrame frame);
        void RemoveRange(Range range);
        void RemoveFrame(int frameNo);
        void Clear();
    }

    public interface ISessionStore
    {
        void AcceptFrames(IEnumerable<IDataFrame> frames);
        void AcceptStore(ISessionStore store);
        ISessionData Data { get; }
        ISessionData DataRaw { get; }
    }
}
