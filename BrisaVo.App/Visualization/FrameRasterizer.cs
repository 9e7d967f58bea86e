/*
 * Turns a data frame into a coloured pixel buffer, and reorients such buffers. The render path
 * blurs the frame when the preferences ask for it. It then hands the frame to Zoom.Process to fill
 * outbuf at the target size, and FillColors colours outbuf using the frame's own width, height and
 * Scale. ApplyFlipAndRotate is separate: it copies a row-major buffer into a fresh array,
 * mirroring each source row when Flip is set, then placing pixels by RotateDegree.
 */
using BrisaVo.App.ALGO;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Models;
using System.Collections.Generic;
using System.Drawing;

namespace BrisaVo.App.Visualization
{
    public partial class FrameRasterizer
    {
        /// <summary>
        /// Optionally blurs the frame into a new Frame, keeping Scale and Units, then zooms it into
        /// outbuf and colours it. Flip and rotate are not applied here.
        /// </summary>
        public static void rasterizeWoFlipAndRotate(IDataFrame f, DrawPreferences2D drawPrefs, ColorPalette palette, int[] outbuf, Size size,
            FrameMask activeMask, double studentWeight = 0.0, List<ColoredRectangle> customRectangles = null, Rectangle? activeArea = null)
        {
            if (drawPrefs.UseBlur)
            {
                // The blur writes into a fresh Frame, not into f, so the caller's frame is left
                // unchanged; a new GaussianBlur is made per call, so its work buffer is not shared
                // between calls.
                Frame blurred = new Frame(f.Size, f.TimeStamp, f.GainDelay);
                // With a mask, inactive pixels come out as 0 and are not used as neighbours of
                // active ones.
                if (activeMask == null)
                {
                    (new GaussianBlur()).UbGaussSmoothing8U(f, blurred, drawPrefs.BlurCoefficient);
                }
                else
                {
                    (new GaussianBlur()).UbGaussSmoothing8U(f, blurred, drawPrefs.BlurCoefficient, activeMask);
                }
                // These copies must happen before f is replaced, because FillColors below reads
                // f.Scale from whichever frame f points to.
                blurred.Scale = f.Scale;
                blurred.Units = f.Units;
                f = blurred;
            }
            Zoom.Process(f, outbuf, size.Height, size.Width, drawPrefs.UseInterpolation, activeMask);
            // The frame's own width and height are passed alongside the output size; after
            // blurring they come from the blurred Frame, which was built with f.Size.
            FillColors(outbuf, size, new Size(f.Width, f.Height),
                drawPrefs.DrawGrid, f.Scale, palette, activeMask, customRectangles, activeArea, studentWeight);
        }

        /// <summary>
        /// Returns a new buffer. For 90 and 270 degrees the output has height as its row width, so
        /// the caller must swap the dimensions. Any other angle leaves the buffer all zeros.
        /// </summary>
        private static int[] ApplyFlipAndRotate(int[] buf, int width, int height, DrawPreferences2D drawPrefs)
        {
            // The element count is the same for every angle, so a 90 or 270 degree result fits
            // when read with rows of length height. Example: width 4 and height 2 give 8 slots
            // either way.
            var newbuf = new int[height * width];

            // The flip branches read each source row mirrored, at column width-1-x, and then use
            // the same target index as the matching plain rotation.
            if (!drawPrefs.Flip)
            {
                if (drawPrefs.RotateDegree == 0)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            newbuf[y * width + x] = buf[y * width + x];
                        }
                    }
                }
                else if (drawPrefs.RotateDegree == 90)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // 90 degrees clockwise: source (x,y) goes to row x, column height-1-y.
                            newbuf[x * height + (height - y - 1)] = buf[y * width + x];
                        }
                    }
                }
                else if (drawPrefs.RotateDegree == 180)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Both axes are reversed. Example with width 4 and height 2: source
                            // (0,0) at index 0 lands at (3,1), index 1*4+3 = 7, the last slot.
                            newbuf[(height - y - 1) * width + (width - x - 1)] = buf[y * width + x];
                        }
                    }
                }
                else if (drawPrefs.RotateDegree == 270)
                {
                    // Example with width 4 and height 2: source (0,0) goes to row 3, column 0,
                    // index 3*2+0 = 6.
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // 270 degrees: source (x,y) goes to row width-1-x, column y.
                            newbuf[(width - x - 1) * height + y] = buf[y * width + x];
                        }
                    }
                }
            }
            else // flip
            {
                if (drawPrefs.RotateDegree == 0)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Example with width 4: target column 0 reads source column 3, so each
                            // row is mirrored left to right.
                            newbuf[y * width + x] = buf[y * width + (width - x - 1)];
                        }
                    }
                }
                else if (drawPrefs.RotateDegree == 90)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Example with width 4 and height 2: for x=0, y=0 the target index is
                            // 0*2+1 = 1, and it reads source column 3, so the mirrored row is then
                            // turned 90 degrees.
                            newbuf[x * height + (height - y - 1)] = buf[y * width + (width - x - 1)];
                        }
                    }
                }
                else if (drawPrefs.RotateDegree == 180)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // A flip followed by 180 degrees is the same as a vertical flip.
                            newbuf[(height - y - 1) * width + (width - x - 1)] = buf[y * width + (width - x - 1)];
                        }
                    }
                }
                else if (drawPrefs.RotateDegree == 270)
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            newbuf[(width - x - 1) * height + y] = buf[y * width + (width - x - 1)];
                        }
                    }
                }
            }
            return newbuf;
        }
    }
}
