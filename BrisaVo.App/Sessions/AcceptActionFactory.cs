/*
 * Builds per-frame callbacks that route incoming data frames into session stores. Raw frames can
 * be kept as they are, and processed copies go to another store, optionally converted to force
 * units. Each public factory method except CreateRawOnly builds one frame processor from the
 * device's settings and active threshold range when it is called. The returned closure then reuses
 * that processor for every frame. In the two raw-and-processed variants, frames that are not in
 * raw units skip processing.
 */
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using System;
using System.Runtime.CompilerServices;

namespace BrisaVo.App.Sessions
{
    public class AcceptActionFactory
    {
        /// <summary>
        /// Obtained once from the SDK service locator and shared by every processor this factory
        /// builds.
        /// </summary>
        private readonly IFrameProcessorFactory _frameProcessorFactory;

        public AcceptActionFactory()
        {
            _frameProcessorFactory = SdkServiceLocator.FrameProcessorFactory();
        }

        public Action<IDataFrame> CreateProcessAndRaw(IMexDevice device, ISessionData dataRaw, ISessionData dataProcessed)
        {
            // The threshold bounds are read from the device here, once, not again for each frame.
            IFrameProcessor frameProcessor = CreateFrameProcessor(device);
            return (IDataFrame f) =>
            {
                if (f.Units == BrisaVoDataUnits.Raw)
                {
                    dataRaw.AddFrame(f);
                    // Processing works on a clone so the frame already stored in dataRaw is left
                    // unchanged.
                    IDataFrame dataFrame = f.Clone();
                    frameProcessor.Process(dataFrame);
                    dataProcessed.AddFrame(dataFrame);
                    return;
                }
                // Frames in any other units go to the processed store as they are, without a
                // clone.
                dataProcessed.AddFrame(f);
            };
        }

        public Action<IDataFrame> CreateProcessAndRawConvertN(IMexDevice device, ISessionData dataRaw, ISessionData dataProcessed)
        {
            IFrameProcessor frameProcessor = CreateFrameProcessor(device);
            return (IDataFrame f) =>
            {
                if (f.Units == BrisaVoDataUnits.Raw)
                {
                    dataRaw.AddFrame(f);
                    IDataFrame dataFrame = f.Clone();
                    frameProcessor.Process(dataFrame);
                    // Conversion runs after processing and only on the clone.
                    ConvertToN(device, dataFrame);
                    dataProcessed.AddFrame(dataFrame);
                    return;
                }
                // A non-raw frame is converted in place, so the caller's frame object itself is
                // modified before it is stored.
                ConvertToN(device, f);
                dataProcessed.AddFrame(f);
            };
        }

        public Action<IDataFrame> CreateProcessOnly(IMexDevice device, ISessionData dataProcessed)
        {
            IFrameProcessor frameProcessor = CreateFrameProcessor(device);
            return (IDataFrame f) =>
            {
                // The incoming frame is cloned even here, so the caller's frame is not altered by
                // processing.
                IDataFrame dataFrame = f.Clone();
                frameProcessor.Process(dataFrame);
                dataProcessed.AddFrame(dataFrame);
            };
        }

        public Action<IDataFrame> CreateRawOnly(ISessionData dataRaw)
        {
            return (IDataFrame f) =>
            {
                dataRaw.AddFrame(f);
            };
        }

        /// <summary>
        /// Passes the device settings and the lower and upper bounds of the device's active range
        /// to the SDK factory.
        /// </summary>
        private IFrameProcessor CreateFrameProcessor(IMexDevice device)
        {
            Settings.ThresholdRange activeRange = device.GetActiveRange();
            return _frameProcessorFactory.Create(device.Settings, activeRange.Lower, activeRange.Upper);
        }

        /// <summary>
        /// Multiplies every cell by one factor and then marks the frame as Newtons. With UseArea
        /// the factor is the bare constant; otherwise it is scaled by physical size over cell-grid
        /// size.
        /// </summary>
        private void ConvertToN(IMexDevice device, IDataFrame frame)
        {
            double convert;
            var settings = device.Settings;
            if (settings.UseArea)
            {
                convert = 4.44822;
            }
            else
            {
                convert = settings.DevicePhysSize.Height * settings.DevicePhysSize.Width / (settings.DeviceSize.Height * settings.DeviceSize.Width) * 4.44822;
            }
            for (int i = 0; i < frame.Width; i++)
            {
                for (int j = 0; j < frame.Height; j++)
                {
                    // The cast to ushort drops the fractional part, and the scaled value must fit
                    // in a ushort.
                    frame.Set(i, j, (ushort)(frame.Get(i, j) * convert));
                }
            }
            frame.Units = BrisaVoDataUnits.Newtons;
        }
    }
}
