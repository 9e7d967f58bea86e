using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.Core;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using Xunit;
using Range = BrisaVo.App.Models.Range;

namespace Golf.Tests
{
    /// <summary>011's sessions, fed by the stand-in board loaded from its shipped .mxd.</summary>
    public class AppSessionTests
    {
        static readonly Size FrameSize = new Size(16, 20);

        internal static IMexDevice LoadDevice() => SdkServiceLocator.MxdFileLoader().Load<IMexDevice>(
            new MxdFileSource(Path.Combine(Repo.Root, "stubs", "BrisaVo.SDK", "Devices", "CLUB_SN1_standin.mxd")));

        /// <summary>Cells of frame n: cell (x, y) holds x + 10 y + n.</summary>
        static ushort[] Cells(int n) => Enumerable.Range(0, 320).Select(i => (ushort) (i % 16 + 10 * (i / 16) + n)).ToArray();

        static Frame RawFrame(int n) => new Frame(FrameSize, Cells(n)) { Units = BrisaVoDataUnits.Raw };

        static ISessionStore NewStore(IMexDevice device) =>
            new SessionStoreFactory(new AcceptActionFactory()).Create(device, device.GetDeviceInfo());

        static T WriteAndRead<T>(T graph)
        {
            var stream = new MemoryStream();
            SdkServiceLocator.Serializer().Serialize(stream, graph);
            stream.Position = 0;
            return (T) SdkServiceLocator.Serializer().Deserialize(stream);
        }

        [Fact]
        public void ShippedMxdGivesTheBoardWhoseFramesComeFromAFramesFile()
        {
            var file = Path.Combine(Repo.TempDir(), "frames.txt");
            File.WriteAllText(file, "# two frames\n" + string.Join("\n\n", new[] { 1, 2 }.Select(n =>
                string.Join("\n", Cells(n).Chunk(16).Select(row => string.Join(" ", row))))));
            using var device = LoadDevice();
            device.Port = file;
            device.Connect();
            device.Start();

            Assert.Equal(FrameSize, device.Settings.FrameSize);
            Assert.Equal(Cells(1), device.ReadOne().ToArray());
            Assert.Equal(Cells(2), device.ReadOne().ToArray());
            using var clone = device.Clone();
            Assert.Equal(file, clone.Port);
            Assert.NotSame(device.SettingsPack.PlayerSettings, clone.SettingsPack.PlayerSettings);
        }

        [Fact]
        public void SessionDataIsWrittenAndReadBackWithFramesMasksDeviceAndSettings()
        {
            var device = LoadDevice();
            device.SettingsPack.HistogramPrefs.BarsQt = 7;
            device.SettingsPack.PlayerSettings.PaletteCal = new GammaPalette(0, 50, 2, true);
            device.SettingsPack.PlayerSettings.ChartType = ChartTypes.Weight;
            var data = new SessionData(device, device.GetDeviceInfo(), "1.2", null, BrisaVoDataUnits.Pressure) { Name = "Drive" };
            data.AddFrame(RawFrame(1));
            data.AddFrame(RawFrame(2));
            var front = new DrawnMask(FrameSize, Color.Red, "Front");
            front.Set(3, 4, true);
            data.Selections.Add(front);
            data.Selections.ReplaceBy(data.Selections);

            var read = WriteAndRead<ISessionData>(data);

            Assert.Equal(new[] { Cells(1), Cells(2) }, new[] { read.GetFrame(0).ToArray(), read.GetFrame(1).ToArray() });
            Assert.Equal(data.GetFrame(1).TimeStamp, read.GetFrame(1).TimeStamp);
            Assert.Equal((BrisaVoDataUnits.Pressure, "Drive"), (read.Units, read.Name));
            Assert.Equal(new[] { 320, 1 }, read.Selections.Masks.Select(m => m.GetArray().Count(c => c)));
            Assert.Equal((Color.Red.ToArgb(), "Front", true), (read.Selections[1].Color.ToArgb(), read.Selections[1].Name, read.Selections[1].Get(3, 4)));
            Assert.Equal(("1", FrameSize), (read.DeviceInfo.SerialNumber, read.Device.Settings.FrameSize));
            var pack = read.Device.SettingsPack;
            Assert.Equal((7, ChartTypes.Weight), (pack.HistogramPrefs.BarsQt, pack.PlayerSettings.ChartType));
            var palette = (GammaPalette) pack.PlayerSettings.PaletteCal;
            Assert.Equal((50.0, 2.0, true), (palette.MaxValue, palette.Gamma, palette.Smooth));
        }

        [Fact]
        public void CompressedSessionKeepsItsFramesThroughTheFile()
        {
            var device = LoadDevice();
            device.Settings.UseCompression = true;
            device.Settings.RecordRaw = false;
            var store = NewStore(device);
            store.Data.Name = "Putt";
            var frame = RawFrame(0);
            frame.Scale = 2;
            System.Array.Clear(frame.GetArray(), 10, 40);
            var cells = frame.ToArray();
            store.AcceptFrames(new[] { frame, RawFrame(5) });

            var read = WriteAndRead(store.Data);

            Assert.Equal(("ZippedSessionData", "Putt"), (read.GetType().Name, read.Name));
            Assert.Equal(cells, read.GetFrame(0).ToArray());
            Assert.Equal((2.0, BrisaVoDataUnits.Pressure), (read.GetFrame(0).Scale, read.GetFrame(0).Units));
            Assert.Equal(Cells(5), read.GetFrames(new Range(0, 1))[1].ToArray());
        }

        [Fact]
        public void CompressedFrameKeepsACellAfterMoreZerosThanAUShortCounts()
        {
            var size = new Size(300, 300);
            var data = new ZippedSessionData(new DeviceEmpty(size), DeviceInfo.Empty(), "", null, BrisaVoDataUnits.Raw);
            var cells = new ushort[size.Width * size.Height];
            cells[70000] = 9;

            data.AddFrame(new Frame(size, cells));

            Assert.Equal(cells, data.GetFrame(0).ToArray());
        }

        [Fact]
        public void SettingsPackInThePainterSettingsFormatGetsDefaultPreferences()
        {
            var pack = new SettingsPack();
            pack.PlayerSettings.ChartType = ChartTypes.Weight;
            var stream = new MemoryStream();
            SdkServiceLocator.Serializer().Serialize(stream, pack);
            var text = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            text = text.Substring(0, text.LastIndexOf('}')) + ", \"painterSettings_Values\": null }";

            var read = (SettingsPack) SdkServiceLocator.Serializer().Deserialize(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));
            var clone = read.Clone();

            Assert.Equal(ChartTypes.Weight, clone.PlayerSettings.ChartType);
            Assert.Equal((10, true), (clone.HistogramPrefs.BarsQt, clone.HistogramPrefs.IsColorBars));
            Assert.NotNull(clone.DrawPrefs2D);
            Assert.NotNull(clone.ChartPrefs);
        }

        [Theory]
        [InlineData(true, BrisaVoDataUnits.N)]
        [InlineData(false, BrisaVoDataUnits.Pressure)]
        public void RebuildReprocessesRawFramesAsItsStoreProcessesNewOnes(bool recordRaw, BrisaVoDataUnits units)
        {
            var device = LoadDevice();
            var holder = new StoreHolder(NewStore(device));
            var raw = RawFrame(0);
            holder.AcceptFrames(new[] { raw });
            device.SettingsPack.PlayerSettings.RangeCal.Lower = 100;
            device.Settings.RecordRaw = recordRaw;

            new SessionStoreRebuilder(new AcceptActionFactory()).Rebuild(device, holder);
            holder.AcceptFrames(new[] { RawFrame(0) });

            var factor = recordRaw ? 4.44822 : 1;
            var expected = Cells(0).Select(v => v < 100 ? (ushort) 0 : (ushort) (v * factor));
            Assert.Equal(Cells(0), raw.ToArray());
            Assert.Equal(expected, holder.Data.GetFrame(0).ToArray());
            Assert.Equal(expected, holder.Data.GetFrame(1).ToArray());
            Assert.Equal((units, units), (holder.Data.GetFrame(0).Units, holder.Data.GetFrame(1).Units));
        }

        [Fact]
        public void CalibratedOnlyStoreKeepsItsFramesWhenCalibrationIsTurnedOff()
        {
            var device = LoadDevice();
            device.Settings.RecordRaw = false;
            var holder = new StoreHolder(NewStore(device));
            holder.AcceptFrames(new[] { RawFrame(0) });
            var data = holder.Data;
            device.Settings.UseBoxCalibration = false;

            new SessionStoreRebuilder(new AcceptActionFactory()).Rebuild(device, holder);

            Assert.Same(data, holder.Data);
            Assert.Equal(Cells(0), holder.Data.GetFrame(0).ToArray());
        }

        [Fact]
        public void SessionDataRejectsOtherSizesKeepsTheLoopLimitAndClampsRemovals()
        {
            var device = LoadDevice();
            device.SettingsPack.PlayerSettings.RecordType = RecordType.Loop;
            device.SettingsPack.PlayerSettings.LoopSize = 3;
            var data = new SessionData(device, device.GetDeviceInfo(), "", null, BrisaVoDataUnits.Raw);
            foreach (var n in Enumerable.Range(0, 5))
                data.AddFrame(RawFrame(n));

            Assert.Equal(3, data.FramesCount);
            Assert.Equal(Cells(2), data.GetFrame(0).ToArray());
            Assert.Null(data.GetFrame(3));
            Assert.Throws<MexException>(() => data.AddFrame(new Frame(new Size(2, 2), new ushort[4])));
            Assert.Throws<MexException>(() => data.GetFrames(new Range(0, 3)));
            data.RemoveRange(new Range(-1, 0));
            data.RemoveRange(new Range(1, 9));
            Assert.Equal(1, data.FramesCount);
            Assert.Equal(Cells(3), data.GetFrame(0).ToArray());
        }

        /// <summary>Keeps the store a rebuild hands over, as the program's session does.</summary>
        class StoreHolder : ISessionStore
        {
            ISessionStore _store;
            public StoreHolder(ISessionStore store) => _store = store;
            public ISessionData Data => _store.Data;
            public ISessionData DataRaw => _store.DataRaw;
            public void AcceptFrames(IEnumerable<IDataFrame> frames) => _store.AcceptFrames(frames);
            public void AcceptStore(ISessionStore store) => _store = store;
        }
    }
}
