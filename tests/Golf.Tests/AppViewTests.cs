using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.App.Calculators;
using BrisaVo.App.Formulas;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.SDK;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using Xunit;

namespace Golf.Tests
{
    /// <summary>011's 2D image and pressure calculators on known frames.</summary>
    public class AppViewTests
    {
        public static IEnumerable<object[]> Palettes() => new[]
        {
            new object[] { new GammaPalette(0, 100, 1, false) },
            new object[] { new GammaPalette(0, 100, 1, true) },
            new object[] { new LinearPalette(0, 100) }
        };

        [Theory]
        [MemberData(nameof(Palettes))]
        public void FrameIsRasterizedInThePaletteColours(ColorPalette palette)
        {
            var frame = new Frame(new Size(3, 1), new ushort[] { 0, 100, 200 }) { Scale = 2 };
            var prefs = new DrawPreferences2D { UseBlur = false, UseInterpolation = false, DrawGrid = false };
            var image = new int[12];

            FrameRasterizer.rasterizeWoFlipAndRotate(frame, prefs, palette, image, new Size(6, 2), null);

            var c = palette.colors;
            Assert.Equal(new[] { c[0], c[0], c[5], c[5], c[10], c[10] }, image.Take(6));
            Assert.Equal(image.Take(6), image.Skip(6));
        }

        [Fact]
        public void BlurredInterpolatedOneCellWideFrameGetsItsGridLine()
        {
            var palette = new GammaPalette(0, 100, 1, false);
            var frame = new Frame(new Size(1, 2), new ushort[] { 100, 100 });
            var prefs = new DrawPreferences2D { UseBlur = true, BlurCoefficient = 0.5, UseInterpolation = true, DrawGrid = true };
            var image = new int[8];

            FrameRasterizer.rasterizeWoFlipAndRotate(frame, prefs, palette, image, new Size(2, 4), null);

            int top = palette.colors[10], grid = palette.getAuxiliaryColor().ToArgb();
            Assert.Equal(new[] { top, top, top, top, grid, grid, top, top }, image);
        }

        [Fact]
        public void InterpolatedFrameThatChangesOnlyAcrossIsShadedAlikeOnEveryRow()
        {
            var frame = new Frame(new Size(2, 1), new ushort[] { 0, 100 });
            var output = new int[8];

            Zoom.Process(frame, output, 2, 4, true, null);

            Assert.Equal(new[] { 0, 25, 50, 75, 0, 25, 50, 75 }, output);
        }

        [Fact]
        public void MaskedCellsGiveTotalPressureWeightAndCentreOfPressure()
        {
            var frame = new Frame(new Size(2, 2), new ushort[] { 2, 4, 6, 0 }) { Scale = 2 };
            var topRow = new FrameMask(frame.Size, new Rectangle(0, 0, 2, 1));
            var settings = new DeviceSettings { DeviceSize = new Size(2, 2), DevicePhysSize = new RealSize(4, 2) };

            new TotalPressureCalculator().Calc(frame, topRow, out double pressure, out int count, out int max);

            Assert.Equal((3.0, 2, 4), (pressure, count, max));
            Assert.Equal(6.0, new WeightCalculator(settings).Calc(frame, topRow));
            var cog = new CogCalculator().Calc(frame, new FrameMask(frame), 1);
            Assert.Equal((1 / 3.0, 0.5), (cog.X, cog.Y));
            Assert.Null(new CogCalculator().Calc(frame, topRow, 10));
        }
    }
}
