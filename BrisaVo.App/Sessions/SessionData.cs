/*
 * Holds the frames of one recording session in a list guarded by a single lock, together with its
 * frame size, units, device, device info and drawn masks. Frames enter through AddFrame, which
 * rejects a wrong size and, in loop recording, drops the oldest frame once the loop size is
 * passed. Reads, copies and removals go through the same lock. Persistence writes the metadata
 * through BaseSessionDataSto and the frames as a Frame array under the key "frames", and the
 * protected constructor reads both back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using Range = BrisaVo.App.Models.Range;

namespace BrisaVo.App.Sessions
{
    [SerializationGuid("1279EE78-AE37-411d-96F1-C8672A180655")]
    [SerializationVersion(1)]
    public class SessionData : IMxSerializable, ISessionData
    {
        /// <summary>
        /// Frames are kept in the order they were added, so index 0 is the oldest frame still kept.
        /// </summary>
        private readonly List<IDataFrame> _frames;

        private readonly object _framesListLock = new object();

        /// <summary>
        /// Zero means no limit, and it stays zero unless the device constructor sees loop
        /// recording. Otherwise the list never grows past this count.
        /// </summary>
        private readonly int _framesLimit;

        public string Name { get; set; }
        public string Comments { get; set; }
        public string SdkVersion { get; }
        public IMexDevice Device { get; }
        public Size FrameSize { get; }
        public IDeviceInfo DeviceInfo { get; }
        public BrisaVoDataUnits Units { get; }
        public int FramesCount => _frames.Count;
        public DrawnMaskCollection Selections { get; set; }


        public SessionData(
            Size frameSize, string sdkVersion, 
            BrisaVoDataUnits dataUnits)
        {
            SdkVersion = sdkVersion ?? "N/I";
            FrameSize = frameSize;
            _frames = new List<IDataFrame>();
            // Index 0 of Selections always starts as a mask covering the whole frame. The device
            // constructor narrows it and appends further masks after it.
            Selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(FrameSize));
            Device = new DeviceEmpty(frameSize);
            DeviceInfo = BrisaVo.SDK.Devices.DataPcb.DeviceInfo.Empty();
            Units = dataUnits;
            Comments = "";
        }

        public SessionData(IMexDevice device, IDeviceInfo deviceInfo,  
            string sdkVersion, DrawnMaskCollection selections,
            BrisaVoDataUnits dataUnits) : 
            this(device.Settings.FrameSize, sdkVersion, dataUnits)
        {
            DeviceInfo = deviceInfo;
            Device = device;

            // The full-frame mask at index 0 is ANDed with the calibration's active mask, so it
            // keeps only the active pixels when calibration defines such a mask.
            if (device.Settings.Cal?.ActiveMask != null)
                Selections[0].And(device.Settings.Cal.ActiveMask);
            
            // Copying starts at 1 because index 0 of the passed collection is its own full-frame
            // mask, and this session keeps the one built above. For a collection of 3 masks, masks
            // 1 and 2 are appended after the local mask 0.
            if (selections != null)
                for (int i = 1; i < selections.Count; i++)
                    Selections.Add(selections[i]);
            
            // Only loop recording sets a frame limit. For example, a LoopSize of 100 keeps the
            // last 100 frames.
            if (device.SettingsPack.PlayerSettings.RecordType == Core.RecordType.Loop)
                _framesLimit = device.SettingsPack.PlayerSettings.LoopSize;
        }


        #region Serialization implementation

        protected SessionData(MxSerializationInfo info)
        {
            // BaseSessionDataSto reads everything except the frames, which are read separately
            // from the "frames" key below.
            var sto = BaseSessionDataSto.Create(info);

            FrameSize = sto.FrameSize;
            Units = sto.Units;
            Device = sto.Device;
            Selections = sto.Selections;
            DeviceInfo = new DeviceInfo(sto.DeviceSn, sto.FirmwareVersion, 0, 0);
            SdkVersion = sto.SdkVersion;
            Comments = sto.Comments;
            Name = sto.Name;

            // ReSharper disable PossibleNullReferenceException
            _frames = new List<IDataFrame>((Frame[])info.GetValue("frames"));
            // If the stored units are Undef, the first frame's units are taken. An empty session
            // stays Undef.
            if (Units == BrisaVoDataUnits.Undef && _frames.Any())
                Units = _frames.First().Units;
            // ReSharper restore PossibleNullReferenceException
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            var sto = BaseSessionDataSto.Create(this);
            sto.Serialize(info);
            // The lock keeps AddFrame and the removal methods from changing the list while it is
            // copied into the array.
            lock (_framesListLock)
                info.AddValue("frames", _frames.Cast<Frame>().ToArray());
        }

        #endregion


        public void AddFrame(IDataFrame frame)
        {
            // The size check runs before the lock, so a rejected frame never touches the list.
            if (frame.Size != FrameSize)
                throw new MexException($"Session expects frames with size={FrameSize}. New frame has {frame.Size}");

            lock (_framesListLock)
            {
                _frames.Add(frame);
                // Example: with a limit of 3 and frames A, B, C stored, adding D leaves B, C, D.
                if (_framesLimit > 0 && _frames.Count > _framesLimit)
                    _frames.RemoveAt(0);
            }
        }


        /// <summary>
        /// Out-of-range numbers give null instead of throwing; the bounds check runs inside the
        /// lock.
        /// </summary>
        public IDataFrame GetFrame(int frameNumber)
        {
            lock (_framesListLock)
            {
                if (frameNumber < 0 || frameNumber >= _frames.Count)
                    return null;

                return _frames[frameNumber];
            }
        }


        public IList<IDataFrame> GetFrames(Range range)
        {
            lock (_framesListLock)
            {
                // Both ends are inclusive, so From 2 To 4 returns frames 2, 3 and 4. A To equal to
                // or above the frame count throws.
                if (range.To >= _frames.Count)
                    throw new MexException(ErrorCode.SessionIncorrectRange,
                        $"Range is {range} when session has {_frames.Count} frames.");

                List<IDataFrame> result = new List<IDataFrame>();

                for (int i = range.From; i <= range.To; i++)
                    result.Add(_frames[i]);

                return result;
            }
        }


        public ISessionData Copy(Range range)
        {
            lock (_framesListLock)
            {
                // The copy is built through the device constructor, so it gets the same device,
                // units and masks after index 0. The device's loop limit applies to the copy as
                // well.
                SessionData newSession = new SessionData(Device, DeviceInfo, SdkVersion, Selections, Units);

                // Range ends are inclusive here too, and each frame is added as a clone.
                for (int i = range.From; i <= range.To; i++)
                    newSession.AddFrame(_frames[i].Clone());

                return newSession;
            }
        }
        
        
        /// <summary>
        /// Follows GetFrame's rule, so out-of-range numbers yield null.
        /// </summary>
        public IDataFrameInfo GetFrameInfo(int frameNumber) => GetFrame(frameNumber);
        
        
        public void RemoveFrame(int index)
        {
            // Out-of-range indices are ignored rather than throwing.
            if (index < 0 || index >= FramesCount)
                return;
            
            lock (_framesListLock)
                _frames.RemoveAt(index);
        }


        public void RemoveRange(Range range)
        {
            // Both ends are clamped to the list. With 5 frames, range 3 to 10 becomes 3 to 4 and
            // removes 2 frames.
            if (range.From < 0)
                range.From = 0;
            
            lock (_framesListLock)
            {
                if (range.To >= FramesCount)
                    range.To = FramesCount - 1;

                _frames.RemoveRange(range.From, range.To - range.From + 1);
            }
        }

        public void Clear()
        {
            lock (_framesListLock)
                _frames.Clear();
        }


        public ISessionData Copy(Func<IDataFrame, bool> condition)
        {
            lock (_framesListLock)
            {
                SessionData newSession = new SessionData(Device, DeviceInfo, SdkVersion, Selections, Units);

                foreach (IDataFrame frame in
                    _frames.Where(condition).Select(f => f.Clone()).ToArray())
                    newSession.AddFrame(frame);

                return newSession;
            }
        }
    }
}
