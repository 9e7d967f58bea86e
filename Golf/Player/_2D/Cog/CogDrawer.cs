/*
 * Draws the centre-of-gravity marker for a frame position into a raw 32-bit pixel buffer, and
 * passes the trail of earlier positions to CogHistoryDrawer, which reads the same formula pack.
 * Draw looks up the datum for the position. It skips any Cog outside the visible part of the data
 * frame and scales the rest to visualisation pixels. DrawCog then copies the opaque pixels of an
 * icon bitmap into the buffer, and GetPlaneCoords places each pixel according to the flip and
 * rotation settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Golf.Bl.Formula;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Models;
using Golf.Properties;

namespace Golf.Player._2D.Cog
{
    public class CogDrawer
    {
        private readonly DrawPreferences2D _settings;
        /// <summary>
        /// Draws the gray trail of earlier positions; its length is read from GravityHistoryLength
        /// once, here in the constructor.
        /// </summary>
        private readonly CogHistoryDrawer _historyDrawer;
        private readonly IFormulaPack _pack;

        public CogDrawer(DrawPreferences2D settings, IFormulaPack formulaPack)
        {
            _settings = settings;
            _pack = formulaPack;
            _historyDrawer = new CogHistoryDrawer(settings.GravityHistoryLength, _pack);
        }

        public void DrawHistory(int[] output, ImageVisiblePars vis, int position)
        {
            _historyDrawer.DrawLine(output, vis, position);
        }

        public unsafe void Draw(IDataFrame frame, ImageVisiblePars vis, byte[] buffer, int position)
        {
            var datum = _pack.Get(position);
            // The first test compares the nullable Cog?.X, so a datum with no Cog fails it and
            // nothing is drawn.
            if (datum.Cog?.X >= vis.VisiblePartOfDataFrame.Left && datum.Cog.X <= vis.VisiblePartOfDataFrame.Right && datum.Cog.Y >= vis.VisiblePartOfDataFrame.Top && datum.Cog.Y <= vis.VisiblePartOfDataFrame.Bottom)
            {
                // Example: Cog.X 50, visible X 40, frame width 100 and VizSize width 400 give (50
                // - 40 + 0.5) / 100 * 400 = 42.
                DrawCog((int)((datum.Cog.X - vis.VisiblePartOfDataFrame.X + 0.5) / frame.Width * vis.VizSize.Width),
                    (int)((datum.Cog.Y - vis.VisiblePartOfDataFrame.Y + 0.5) / frame.Height * vis.VizSize.Height), _settings, vis, buffer);
            }
        }

        private unsafe void DrawCog(int x0, int y0, DrawPreferences2D dp, ImageVisiblePars vis, byte[] buffer)
        {
            // The smaller icon is chosen when either side of a unit's draw size is under 8 pixels.
            var img = Math.Min(vis.UnitDrawSize.Height, vis.UnitDrawSize.Width) < 8 ? Resources.CenterOfGravity2DSmall_Image : Resources.CenterOfGravity2D_Image;
            var x = Math.Max(0, x0 - img.Width / 2);
            var lastX = Math.Min(vis.Size.Width, x0 + img.Width / 2);
            var y = Math.Max(0, y0 - img.Height / 2);
        
            var lastY = Math.Min(vis.Size.Height, y0 + img.Height / 2);
        
            // When the icon hangs past the left or top edge, the region starts inside the bitmap.
            // For example, a 16-pixel-wide icon at x0 = 3 gives x = 0, ROI X = 8 - 3 = 5 and width
            // 11 - 0 + 1 = 12.
            var roi = new Rectangle(Math.Max(0, (img.Width / 2 - x0)), Math.Max(0, (img.Height / 2 - y0)), lastX - x + 1, lastY - y + 1);
            var imageData = img.LockBits(roi, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var data = (int*)imageData.Scan0;

            if (buffer.Length < roi.Width * roi.Height * 4)
            {
                return;
            }

            fixed (byte* p = buffer)
            {
                for (var i = 0; i < roi.Width; ++i)
                {
                    for (var j = 0; j < roi.Height; ++j)
                    {
                        // Stride is counted in bytes, so shifting it right by 2 gives the row
                        // length in 32-bit pixels.
                        var value = data[j * (imageData.Stride >> 2) + i];
                        // Only pixels whose alpha byte is non-zero are copied, so the icon's
                        // transparent surround leaves the frame pixels as they were.
                        if ((value & 0xff000000) != 0)
                        {
                            // The plane index counts pixels; shifting it left by 2 turns it into a
                            // byte offset, as each pixel fills 4 bytes.
                            var index = GetPlaneCoords(x + i, y + j, dp, vis) << 2;
                            if (index >= buffer.Length)
                                continue;
                            *(int*)&p[index] = value;
                        }
                    }
                }
            }

            img.UnlockBits(imageData);
        }

        /// <summary>
        /// Maps a pixel of the visible area to its pixel index in the buffer, applying the flip and
        /// rotation settings. At 90 and 270 degrees a row is VizSize.Height long. Example with
        /// VizSize width 10, x 3 and y 2: no flip at 0 degrees gives 3 + 2 * 10 = 23, while flip at
        /// 0 degrees mirrors x to give 10 - 3 - 1 + 20 = 26.
        /// </summary>
        private int GetPlaneCoords(int x, int y, DrawPreferences2D dp, ImageVisiblePars vis)
        {
            if (!dp.Flip)
            {
                if (dp.RotateDegree == 0)
                {
                    return x + y * vis.VizSize.Width;
                }

                if (dp.RotateDegree == 90)
                {
                    return vis.VizSize.Height - y + x * vis.VizSize.Height;
                }

                if (dp.RotateDegree == 180)
                {
                    return vis.VizSize.Width - x - 1 + (vis.VizSize.Height - y - 1) * vis.VizSize.Width;
                }

                if (dp.RotateDegree == 270)
                {
                    return y + (vis.VizSize.Width - x - 1) * vis.VizSize.Height;
                }
            }
            else
            {
                if (dp.RotateDegree == 0)
                {
                    return vis.VizSize.Width - x - 1 + y * vis.VizSize.Width;
                }

                if (dp.RotateDegree == 90)
                {
                    return vis.VizSize.Height - y + (vis.VizSize.Width - x - 1) * vis.VizSize.Height;
                }

                if (dp.RotateDegree == 180)
                {
                    return x + (vis.VizSize.Height - y - 1) * vis.VizSize.Width;
                }

                if (dp.RotateDegree == 270)
                {
                    return y + x * vis.VizSize.Height;
                }
            }

            // Any RotateDegree other than 0, 90, 180 or 270 falls through to -1.
            return -1;
        }
    }
}
