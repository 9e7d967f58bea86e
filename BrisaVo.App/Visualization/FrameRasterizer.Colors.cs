/*
 * The colouring half of FrameRasterizer: each zoomed value, divided by the frame's scale, becomes
 * its palette colour; then the grid lines between cells (in the palette's auxiliary colour), the
 * custom rectangles and the active area, all given in frame cells, are drawn over it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.App.ALGO;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Visualization
{
    public partial class FrameRasterizer
    {
        /// <summary>
        /// On entry outbuf holds zoomed raw values for size.Width × size.Height pixels, and each
        /// one is overwritten in place with an ARGB colour.
        /// </summary>
        private static void FillColors(int[] outbuf, Size size, Size frameSize, bool drawGrid, double scale,
            ColorPalette palette, FrameMask activeMask, List<ColoredRectangle> rects, Rectangle? activeArea,
            double studentWeight)
        {
            // A value of 200 at scale 100 reaches the palette as 2.0.
            for (var i = 0; i < size.Width * size.Height; i++)
                outbuf[i] = palette.getArgbColor(outbuf[i] / scale);

            var auxiliary = palette.getAuxiliaryColor().ToArgb();
            if (drawGrid)
            {
                // Vertical lines start at cx = 1, so none is drawn on the left edge. With 400
                // pixels over 20 cells, the lines fall on pixel columns 20, 40, …, 380.
                for (var cx = 1; cx < frameSize.Width; cx++)
                    for (var y = 0; y < size.Height; y++)
                        outbuf[y * size.Width + cx * size.Width / frameSize.Width] = auxiliary;
                // The division runs before the multiplication by size.Width, so each line lands on
                // a whole pixel row.
                for (var cy = 1; cy < frameSize.Height; cy++)
                    for (var x = 0; x < size.Width; x++)
                        outbuf[cy * size.Height / frameSize.Height * size.Width + x] = auxiliary;
            }

            // A null list draws no custom rectangles.
            foreach (var rect in rects ?? new List<ColoredRectangle>())
                DrawRectangle(outbuf, size, frameSize, rect.Rectangle, rect.Color.ToArgb());
            // The active area is drawn last, so it lies over any custom rectangle it crosses.
            if (activeArea.HasValue)
                DrawRectangle(outbuf, size, frameSize, activeArea.Value, auxiliary);
        }

        /// <summary>
        /// Right and Bottom are exclusive cell edges. With 20 pixels per cell, cells 2 to 4 (Right
        /// 5) give left 40 and right 99, the last pixel of cell 4. The edge is clamped to the image
        /// so it stays inside.
        /// </summary>
        private static void DrawRectangle(int[] outbuf, Size size, Size frameSize, Rectangle cells, int color)
        {
            var left = cells.Left * size.Width / frameSize.Width;
            var right = Math.Min(cells.Right * size.Width / frameSize.Width, size.Width) - 1;
            var top = cells.Top * size.Height / frameSize.Height;
            var bottom = Math.Min(cells.Bottom * size.Height / frameSize.Height, size.Height) - 1;
            for (var x = left; x <= right; x++)
                outbuf[top * size.Width + x] = outbuf[bottom * size.Width + x] = color;
            for (var y = top; y <= bottom; y++)
                outbuf[y * size.Width + left] = outbuf[y * size.Width + right] = color;
        }
    }
}
