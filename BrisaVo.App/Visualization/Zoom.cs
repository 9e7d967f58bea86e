/*
 * Scales a sensor frame into a width-by-height int buffer in one of two ways. Plain repeats each
 * cell's value over a block; Interpolate shades each block from values at the cell's four corners.
 * Interpolate first builds a frame one larger in each direction whose points lie on cell corners,
 * each taken as an average of the cells touching it, then fills every block by stepping values
 * across it. Both paths share one block layout: each source cell gets about width/frm.Width by
 * height/frm.Height output pixels, and the fractional part is carried to the next block so the
 * blocks together span the output. Cells the mask marks inactive come out as zeros, and the masked
 * corner frame leaves them out of its averages.
 */
using System;
using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Visualization
{
    /// <summary>
    /// Zooms frame to specified height and width for viewing.
    /// Uses bilinear interpolation.
    /// </summary>
    public class Zoom
    {
        /// <summary>
        /// Uses the zoom method.
        /// </summary>
        /// <param name="frm">The frm.</param>
        /// <param name="output">The output.</param>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        /// <param name="interpolate">if set to <c>true</c> [interpolate].</param>
        /// <param name="activeMask">The active mask.</param>
        public static void Process(IDataFrame frm, int[] output, int height, int width, bool interpolate,
            FrameMask activeMask)
        {
            if (interpolate)
            {
                Interpolate(frm, output, height, width, activeMask);
            }
            else
            {
                Plain(frm, output, height, width, activeMask);
            }
        }

        /// <summary>
        /// Interpolates the specified FRM.
        /// </summary>
        /// <param name="frm">The FRM.</param>
        /// <param name="output">The output.</param>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        /// <param name="activeMask">The active mask.</param>
        public static unsafe void Interpolate(IDataFrame frm, int[] output, int height, int width,
            FrameMask activeMask)
        {
            double widthRatio = (double) width / frm.Width;
            double heightRatio = (double) height / frm.Height;
            // Product of the two ratios; the corner terms below carry both ratios as factors, and
            // dividing by this brings the result back to sensor value units.
            double imageZoomScale = widthRatio * heightRatio;

            double dw = 0; // "width " of each zoomed block in the input
            double dh = 0; // "height" of each zoomed block in the input
            double dv = 0; // sub-block width  pixel being zoomed
            double dm = 0; // sub-block height pixel being zoomed
            int v = 0;
            int ix = 0;
            int iy = 0;
            double dy = 0; // Next zoomed block height
            // Writes go through this raw pointer, so output must hold at least height * width
            // ints; a shorter array is not caught by a bounds check.
            fixed (int* poutput = output)
            {
                // The corner frame is (frm.Width + 1) by (frm.Height + 1), so the two loops below
                // run once per source cell, and (x, y) names both the cell and its top-left corner
                // point.
                Frame cornerFrame = activeMask == null
                    ? GetBetweenSenselsFrame(frm)
                    : GetBetweenSenselsFrame(frm, activeMask);
                for (var y = 0; y < cornerFrame.Height - 1; y++)
                {
                    for (var x = 0; x < cornerFrame.Width - 1; x++)
                    {
                        int a = cornerFrame.Get(x, y);
                        int b = cornerFrame.Get(x + 1, y);
                        int c = cornerFrame.Get(x, y + 1);
                        int d = cornerFrame.Get(x + 1, y + 1);

                        // dy is the last row offset of this block: the ratio plus the fraction
                        // left over from the previous block row, minus one, clamped so the block
                        // never passes the bottom of the output; dx does the same across. Example
                        // with width 10 and frm.Width 4 (ratio 2.5): dx comes out 1.5, 2, 1.5, 2,
                        // giving blocks of 2, 3, 2 and 3 columns that fill exactly 10.
                        dy = Math.Min(height - iy - 1, heightRatio + dh - 1); //base
                        double dx = Math.Min(width - ix - 1, widthRatio + dw - 1); // base
                        // The mask is read with cell coordinates, the same (x, y) that picks the
                        // corners a, b, c and d.
                        if (activeMask == null || activeMask.Get(x, y))
                        {
                            // first four points of the outer corners
                            double aa = (a * (widthRatio - 0) * (heightRatio - 0) + b * 0 * (heightRatio - 0) +
                                         c * (widthRatio - 0) * 0 + d * 0 * 0) / imageZoomScale;
                            double bb = (-a * (widthRatio - 0) - 0 + b * 0 + c * (widthRatio - 0) + d * 0) /
                                        imageZoomScale;
                            // f starts at aa, which reduces to a because every other term is
                            // multiplied by zero, so each block begins at its top-left corner
                            // value.
                            double f = aa;
                            for (dm = 0, v = iy; dm <= dy; dm++, v++)
                            {
                                int* fc = &poutput[v * width + ix];
                                double f1 = f;
                                // g is the step per output column on row dm: it blends the top
                                // edge difference b - a and the bottom edge difference d - c by
                                // how far down the block the row lies, then divides by widthRatio
                                // once heightRatio cancels.
                                double g = (-a * (heightRatio - dm) + b * (heightRatio - dm) - c * dm +
                                            d * dm) / imageZoomScale;

                                // Each pixel gets f1 rounded half up (for non-negative values),
                                // then f1 moves one step g to the right.
                                for (dv = 0; dv <= dx; dv++)
                                {
                                    *fc++ = (int) (f1 + 0.5);
                                    f1 += g;
                                }

                                f += bb;
                            }
                        }
                        else
                        {
                            // An inactive cell fills its block with zeros using the same dx and
                            // dy, so the blocks after it stay aligned.
                            for (dm = 0, v = iy; dm <= dy; dm++, v++)
                            {
                                int* fc = &poutput[v * width + ix];
                                for (dv = 0; dv <= dx; dv++)
                                {
                                    *fc++ = 0;
                                }
                            }
                        }

                        // dv has run one past the last column, that is floor(dx) + 1, so dw keeps
                        // the fractional part of dx for the next block; with dx = 1.5, dv ends at
                        // 2 and dw = 0.5.
                        dw = dx - dv + 1;

                        // (int)(dx + 1) is the number of columns just written, so ix moves to the
                        // first column of the next block.
                        ix += (int) (dx - 0 + 1);
                    }

                    // Every block in a row gets the same dy, so v and dm from the last block give
                    // the next block row's first output row and the vertical fraction that carries
                    // over.
                    ix = 0;
                    dw = 0;
                    iy = v;
                    dh = dy - dm + 1;
                }
            }
        }

        /// <summary>
        /// Uses the same block layout and fraction carry as Interpolate but fills each block with
        /// one cell value, so the output shows hard edges between cells.
        /// </summary>
        private static void Plain(IDataFrame frm, int[] output, int height, int width, FrameMask activeMask)
        {
            double widthRatio = (double) width / frm.Width;
            double heightRatio = (double) height / frm.Height;

            double dw = 0.0; // "width " of each zoomed block in the input
            double dh = 0.0; // "height" of each zoomed block in the input
            double x = 0.0; // sub-block width  pixel being zoomed
            double y = 0.0; // sub-block height pixel being zoomed
            int i = 0;
            int j = 0;
            int ix = 0;
            int iy = 0;
            double dy = 0.0; // Next zoomed block height

            for (var h = 0; h < frm.Height; h++)
            {
                for (var w = 0; w < frm.Width; w++)
                {
                    // Inactive cells are drawn as 0 rather than their measured value.
                    int val = (activeMask == null || activeMask.Get(w, h)) ? frm.Get(w, h) : 0;
                    double dx = 0.0; // Next zoomed block width


                    dy = Math.Min(height - iy - 1, heightRatio + dh - 1); //base
                    double bw = 0; // base
                    dx = Math.Min(width - ix - 1, widthRatio + dw - 1); // base

                    for (y = bw, i = iy; y <= dy; y++, i++)
                    {
                        for (x = 0, j = ix; x <= dx; x++, j++)
                        {
                            output[i * width + j] = val;
                        }
                    }

                    // x has run to floor(dx) + 1, so dw keeps the fractional part of dx; j is
                    // already one past the block's last column and becomes the next ix.
                    dw = dx - x + 1;

                    ix = j;
                }

                ix = 0;
                dw = 0.0;
                // i is one past the last row written; as in Interpolate, all blocks of a row share
                // dy, so the values from the last block are valid for the whole row.
                iy = i;
                dh = dy - y + 1;
            }
        }

        /// <summary>
        /// Expands sensor frame to obtain values between lines of measurement
        /// </summary>
        /// <param name="f">Input data frame.</param>
        /// <returns>Increased frame that has values for all lines of measurement.</returns>
        public static Frame GetBetweenSenselsFrame(IDataFrame f)
        {
            // Point (x, y) of the result lies at the corner shared by source cells (x-1, y-1),
            // (x-1, y), (x, y-1) and (x, y); cells outside the frame are left out, so corners copy
            // one cell, edge points average two and inner points average four.
            var res = new Frame(new Size(f.Width + 1, f.Height + 1), f.TimeStamp, f.GainDelay)
            {
                Scale = f.Scale,
                Units = f.Units
            };

            double average = 0; // no influence

            res.Set(0, 0, f.Get(0, 0));
            res.Set(0, res.Height - 1, f.Get(0, f.Height - 1));
            res.Set(res.Width - 1, 0, f.Get(f.Width - 1, 0));
            res.Set(res.Width - 1, res.Height - 1, f.Get(f.Width - 1, f.Height - 1));

            for (var x = 0; x < f.Width;
                x += Math.Max(f.Width - 1, 1)) //we don`t have exactly 2 x sizes (probably because of mux error), ithe last dimention is smaller by 1  
            {
                for (var i = 1; i < f.Height; i++)
                {
                    res.Set(x, i, (ushort) ((f.Get(x, i - 1) + f.Get(x, i) + average) / 2f));
                }
            }

            // Top and bottom edge points average the two cells beside them; the float result is
            // truncated by the ushort cast, so 3 and 4 give 3.5 and store 3.
            for (var y = 1; y < f.Width; y++)
            {
                res.Set(y, 0, (ushort) ((f.Get(y - 1, 0) + f.Get(y, 0) + average) / 2f));
                res.Set(y, res.Height - 1,
                    (ushort) ((f.Get(y - 1, f.Height - 1) + f.Get(y, f.Height - 1) + average) / 2f));
            }

            // Left and right edge points average the two cells above and below them, truncated the
            // same way.
            for (var y = 1; y < f.Height; y++)
            {
                res.Set(0, y, (ushort) ((f.Get(0, y - 1) + f.Get(0, y) + average) / 2f));
                res.Set(res.Width - 1, y,
                    (ushort) ((f.Get(f.Width - 1, y - 1) + f.Get(f.Width - 1, y) + average) / 2f));
            }

            // Inner points average four cells with integer division, which also truncates: 1, 2, 2
            // and 2 give 7 / 4 = 1.
            for (var x = 1; x < f.Width; x++)
            {
                for (var y = 1; y < f.Height; y++)
                {
                    res.Set(x, y, (ushort) ((f.Get(x - 1, y - 1) + f.Get(x - 1, y)
                                             + f.Get(x, y - 1) + f.Get(x, y)) / 4));
                }
            }

            return res;
        }

        /// <summary>
        /// Get Between Senses Frame
        /// </summary>
        /// <param name="f">The f.</param>
        /// <param name="activeMask">The active mask.</param>
        /// <returns>Frame</returns>
        public static Frame GetBetweenSenselsFrame(IDataFrame f, FrameMask activeMask)
        {
            var res = new Frame(new Size(f.Width + 1, f.Height + 1), f.TimeStamp, f.GainDelay)
            {
                Scale = f.Scale,
                Units = f.Units
            };

            // The four outer corners copy their cell whether or not the mask marks it active.
            res.Set(0, 0, f.Get(0, 0));
            res.Set(0, res.Height - 1, f.Get(0, f.Height - 1));
            res.Set(res.Width - 1, 0, f.Get(f.Width - 1, 0));
            res.Set(res.Width - 1, res.Height - 1, f.Get(f.Width - 1, f.Height - 1));

            // Edge points go through Average2, so an inactive neighbour does not pull the value
            // toward zero.
            for (var y = 1; y < f.Width; y++)
            {
                res.Set(y, 0, Average2(f, activeMask, y - 1, 0, y, 0));
                res.Set(y, res.Height - 1, Average2(f, activeMask, y - 1, f.Height - 1, y, f.Height - 1));
            }

            for (var y = 1; y < f.Height; y++)
            {
                res.Set(0, y, Average2(f, activeMask, 0, y - 1, 0, y));
                res.Set(res.Width - 1, y, Average2(f, activeMask, f.Width - 1, y - 1, f.Width - 1, y));
            }

            for (var x = 1; x < f.Width; x++)
            {
                for (var y = 1; y < f.Height; y++)
                {
                    // Only active cells add to sum and n, and the + 0.5 rounds the mean to
                    // nearest: active values 2 and 3 give 2.5, stored as 3.
                    var sum = 0;
                    var n = 0;
                    if (activeMask.Get(x - 1, y - 1))
                    {
                        sum += f.Get(x - 1, y - 1);
                        n += 1;
                    }

                    if (activeMask.Get(x - 1, y))
                    {
                        sum += f.Get(x - 1, y);
                        n += 1;
                    }

                    if (activeMask.Get(x, y - 1))
                    {
                        sum += f.Get(x, y - 1);
                        n += 1;
                    }

                    if (activeMask.Get(x, y))
                    {
                        sum += f.Get(x, y);
                        n += 1;
                    }

                    res.Set(x, y, (ushort) ((sum / (double) n) + 0.5));
                }
            }

            return res;
        }

        /// <summary>
        /// Mean of the two cells when both are active (integer division, so 3 and 4 give 3), the
        /// single active value when only one is, and 0 when neither is.
        /// </summary>
        private static ushort Average2(IDataFrame f, FrameMask m, int x1, int y1, int x2, int y2)
        {
            if (m.Get(x1, y1) && m.Get(x2, y2))
            {
                return (ushort) ((f.Get(x1, y1) + f.Get(x2, y2)) / 2);
            }

            if (m.Get(x1, y1))
            {
                return f.Get(x1, y1);
            }

            return m.Get(x2, y2) ? f.Get(x2, y2) : (ushort) 0;
        }
    }

    internal class ZoomNeighbourInterpolation
    {
        public ZoomNeighbourInterpolation()
        {
        }
    }
}
