/*
 * Keeps a session's frames compressed: each added frame is packed by one FrameZipper into a
 * ZippedFrame, and reads unpack a new frame from it. One lock guards the list for adding,
 * removing, copying and serializing. The public constructor builds selection 0 as a full-frame
 * mask cut by the calibration mask, takes the caller's other selections, and sets the loop limit
 * that makes the list drop its oldest frame. Copies come back as uncompressed SessionData, and
 * serialization writes the frames still packed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using System.Linq;
using BrisaVo.App.Models;
using BrisaVo.App.Tools;
using Range = BrisaVo.App.Models.Range;

namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// Session that keeps frames compressed; each read unpacks a fresh frame.
    /// </summary>
    [SerializationGuid("0C9B661C-30D9-4471-B4EA-51BEF74701D6")]
    [SerializationVersion(1)]
    internal class ZippedSessionData : ISessionData, IMxSerializable
    {
        /// <summary>
        /// Guards _frames; FramesCount reads the count without taking it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly List<ZippedFrame> _frames; 
        private readonly FrameZipper _zipper;
        /// <summary>
        /// Zero means no limit. Only the public constructor sets it, so a session read from a file
        /// has no limit.
        /// </summary>
        private readonly int _framesLimit;

        public BrisaVoDataUnits Units { get; }
        public int FramesCount => this._frames.Count;
        public IMexDevice Device { get; }
        public string Comments { get; set; }
        public Size FrameSize { get; }
        public string Name { get; set; }
        public DrawnMaskCollection Selections { get; }
        public int Id { get; }
        public string SdkVersion { get; }
        public IDeviceInfo DeviceInfo { get; }

        /// <summary>
        /// Both other constructors chain here first, so the zipper, id and defaults exist before
        /// they set their own values and overwrite some of them.
        /// </summary>
        protected ZippedSessionData()
        {
            // The id is drawn from the SessionData sequence.
            this.Id = ModelIdGenerator.Generate<SessionData>();

            this._zipper = new FrameZipper();
            this.SdkVersion = "N/I";
            this.DeviceInfo = BrisaVo.SDK.Devices.DataPcb.DeviceInfo.Empty();
            this.Comments = "";
        }


        /// <summary>
        /// Units are taken as stored; unlike the plain session, an Undef value is not replaced from
        /// the first frame.
        /// </summary>
        protected ZippedSessionData(MxSerializationInfo info) : this()
        {
            var sessionData = BaseSessionDataSto.Create(info);

            this.FrameSize = sessionData.FrameSize;
            this.Units = sessionData.Units;
            this.Device = sessionData.Device;
            this.Selections = sessionData.Selections;
            this.DeviceInfo = new DeviceInfo(sessionData.DeviceSn, sessionData.FirmwareVersion, 0, 0);
            this.SdkVersion = sessionData.SdkVersion;
            this.Comments = sessionData.Comments;
            this.Name = sessionData.Name;

            // ReSharper disable once PossibleNullReferenceException
            this._frames = new List<ZippedFrame>((ZippedFrame[])info.GetValue("frames"));
        }


        public ZippedSessionData(IMexDevice device, IDeviceInfo deviceInfo, string sdkVersion,
            DrawnMaskCollection selections, BrisaVoDataUnits dataUnits) : this()
        {
            this.Units = dataUnits;
            // A null argument replaces the "N/I" default set by the chained constructor.
            this.SdkVersion = sdkVersion;
            this.FrameSize = device.Settings.FrameSize;

            this._frames = new List<ZippedFrame>();
            // Selection 0 starts as the whole frame and is then narrowed by the calibration mask,
            // if there is one.
            this.Selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(this.FrameSize));

            this.Device = device;
            if (this.Device.Settings.Cal?.ActiveMask != null)
                this.Selections[0].And(this.Device.Settings.Cal.ActiveMask);
            
            this.DeviceInfo = deviceInfo;
            
            // Same loop-limit rule as the plain session: zero means unbounded.
            if (device.SettingsPack.PlayerSettings.RecordType == Core.RecordType.Loop)
                this._framesLimit = device.SettingsPack.PlayerSettings.LoopSize;
            
            // Index 0 of the argument is skipped because selection 0 was just rebuilt.
            if (selections != null)
                for (int i = 1; i < selections.Count; i++)
                    this.Selections.Add(selections[i]);
        }


        /// <summary>
        /// No bounds check here, unlike the plain session: bad numbers throw. Unpacking runs
        /// outside the lock.
        /// </summary>
        public IDataFrame GetFrame(int frameNumber)
        {
            ZippedFrame zippedFrame;
            lock (_lock)
                zippedFrame = _frames[frameNumber];
            
            // The packed frame stays in the list, so a new frame is unpacked on every call and
            // edits to it never reach the stored data.
            return _zipper.UnZip(zippedFrame);
        }


        /// <summary>
        /// No bounds check: To is inclusive, and an index past the end makes the list indexer
        /// throw. Every frame is unpacked while the lock is held.
        /// </summary>
        public IList<IDataFrame> GetFrames(Range range)
        {
            lock (_lock)
            {
                var result = new List<IDataFrame>();
                for (int i = range.From; i <= range.To; i++)
                {
                    IDataFrame f = _zipper.UnZip(this._frames[i]);
                    result.Add(f);
                }

                return result;
            }

        }


        /// <summary>
        /// The copy is an uncompressed SessionData, and frames are unpacked new, so no clone is
        /// needed.
        /// </summary>
        public ISessionData Copy(Range range)
        {
            lock (_lock)
            {
                // The copy takes the device's loop limit, so with a limit of 100, copying 0..149
                // leaves only frames 50..149.
                SessionData newSession = new SessionData(this.Device, this.DeviceInfo, this.SdkVersion, this.Selections, this.Units);
                for (int i = range.From; i <= range.To; i++)
                {
                    IDataFrame f = _zipper.UnZip(this._frames[i]);
                    newSession.AddFrame(f);
                }

                return newSession;
            }
        }


        /// <summary>
        /// Returns the packed frame itself so metadata is read without unpacking.
        /// </summary>
        public IDataFrameInfo GetFrameInfo(int frameNumber)
        {
            // Returns the stored object itself, not a copy, and takes no bounds check.
            lock (this._lock)
                return this._frames[frameNumber];
        }
        

        public void AddFrame(IDataFrame frame)
        {
            // The size is checked before packing, so a frame of the wrong size is never
            // compressed.
            if (frame.Size != this.FrameSize)
                throw new MexException($"Session expects frames with size={this.FrameSize}. New frame has {frame.Size}");

            // Compression runs before the lock to keep the lock held briefly.
            ZippedFrame zippedFrame = _zipper.Zip(frame);

            lock (_lock)
            {
                this._frames.Add(zippedFrame);
                // With a limit of 100, the 101st frame pushes out frame 0.
                if (_framesLimit > 0 && this._frames.Count > _framesLimit)
                    _frames.RemoveAt(0);
            }
        }
        
        
        /// <summary>
        /// An index out of range is ignored without an error.
        /// </summary>
        public virtual void RemoveFrame(int index)
        {
            if (index < 0 || index >= FramesCount)
                return;

            lock (this._lock)
                this._frames.RemoveAt(index);
        }

        /// <summary>
        /// Bounds are clamped: with five frames, From -3 and To 10 become 0..4, and all five frames
        /// are removed.
        /// </summary>
        public virtual void RemoveRange(Range range)
        {
            if (range.From < 0)
                range.From = 0;
               
            lock (this._lock)
            {
                if (range.To >= FramesCount)
                    range.To = FramesCount - 1;

                this._frames.RemoveRange(range.From, range.To - range.From + 1);
            }
        }

        public void Clear()
        {
            lock (this._lock)
                this._frames.Clear();
        }

        /// <summary>
        /// Frames are written packed as a ZippedFrame array, the same type the serialization
        /// constructor casts back.
        /// </summary>
        public void GetObjectData(MxSerializationInfo info)
        {
            BaseSessionDataSto sessionData = BaseSessionDataSto.Create(this);
            sessionData.Serialize(info);
            lock (this._lock)
                info.AddValue("frames", this._frames.ToArray());
        }


        /// <summary>
        /// Copies from the first matching frame to the end, including later frames that do not
        /// match; with no match, Min throws. Every frame is unpacked to test it.
        /// </summary>
        public ISessionData Copy(Func<IDataFrame, bool> condition)
        {
            int from = _frames.Select((f, i) => new{Index = i, Match = condition(_zipper.UnZip(f))})
                .Where(a => a.Match).Min(a => a.Index);

            // Min picks the earliest match: with ten frames and matches at 3 and 7, frames 3..9
            // are copied.
            return Copy(new Range(from, this._frames.Count - 1));
        }
    }
}
