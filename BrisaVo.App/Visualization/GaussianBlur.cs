/*
 * Separable Gaussian blur for frames of int or ushort samples. Each method first convolves every
 * row into the reusable int buffer tmpimage, then convolves every column of that buffer into the
 * destination. GKernel_1D runs first in each method because it builds the normalized kernel that
 * the loops read and returns its length. The overloads differ at borders and masks: the int-array
 * one drops taps outside the image, the IDataFrame one substitutes the centre pixel, and the
 * masked one also substitutes for masked-out taps and writes 0 for masked-out pixels. kernel and
 * tmpimage are kept between calls and reallocated only when their size changes.
 */
using BrisaVo.SDK.Models;
using System;

namespace BrisaVo.App.Visualization
{
    public class GaussianBlur
    {
        /// <summary>
        /// Normalizing factor of the Gaussian density; it cancels once GKernel_1D divides by the
        /// sum of the weights.
        /// </summary>
        static double SQRT_2PI = Math.Sqrt(2 * Math.PI);

        int[] tmpimage;
        /// <summary>
        /// The kernel reaches 2.5 sigma on each side of the centre.
        /// </summary>
        const double SIGMA_FACTOR = 2.5;
        double[] kernel;

        /// <summary>
        /// Returns -1 when either array is null and 0 after blurring. Both arrays are read as
        /// row-major width × height images.
        /// </summary>
        public int UbGaussSmoothing8U(int[] src, int[] dst, int width, int height, double sigma)
        {
            // Example: sigma 1 gives len 7 and radius r = 3, so each output mixes the pixel with
            // three neighbours on each side.
            int len = GKernel_1D(sigma);
            int r = len / 2;

            if (src == null || dst == null)
            {
                return -1; //UB_INFO_INVALID_VALUES
            }

            if (tmpimage == null || tmpimage.GetLength(0) != width * height)
            {
                tmpimage = new int[width * height];
            }

            //Convolution along image width (rows)
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    double buf = 0;
                    for (int k = 0; k < len; k++)
                    {
                        // Taps beyond the left or right edge are skipped rather than replaced, so
                        // their weight is lost and border pixels end up with a smaller total
                        // weight.
                        if (k + j - r >= 0 && k + j - r < width)
                        {
                            int pix = src[i * width + j + k - r];
                            buf += pix * kernel[k];
                        }
                    }
                    // Adding 0.5 rounds non-negative sums to the nearest integer.
                    tmpimage[i * width + j] = (int)(buf + 0.5);
                }
            }
            //Convolution along image height (columns)
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    double buf = 0;
                    for (int k = 0; k < len; k++)
                    {
                        if (k + j - r >= 0 && k + j - r < height)
                        {
                            int pix = tmpimage[(j + k - r) * width + i];
                            buf += pix * kernel[k];
                        }
                    }
                    dst[j * width + i] = (int)(buf + 0.5);
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the array from src.GetArray and writes into the array from dst.GetArray. dst is
        /// indexed with src's width and height, so both frames must have that size.
        /// </summary>
        public void UbGaussSmoothing8U(IDataFrame src, IDataFrame dst, double sigma)
        {
            int height = src.Height;
            int width = src.Width;
            ushort[] srcA = src.GetArray();
            ushort[] dstA = dst.GetArray();

            double sum;
            int pix;

            int len = GKernel_1D(sigma);
            int r = len / 2;

            if (tmpimage == null || tmpimage.GetLength(0) != width * height)
            {
                tmpimage = new int[width * height];
            }

            //Convolution along image width (rows)
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    sum = 0.0;
                    for (int k = 0; k < len; k++)
                    {
                        if (k + j - r >= 0 && k + j - r < width)
                        {
                            pix = srcA[i * width + j + k - r];
                        }
                        else
                        {
                            // Outside the image the centre pixel stands in for the missing tap, so
                            // the weights still sum to 1 and edges keep their brightness.
                            pix = srcA[i * width + j];
                        }
                        sum += pix * kernel[k];
                    }
                    tmpimage[i * width + j] = (int)(sum + 0.5);
                }
            }
            //Convolution along image height (columns)
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    sum = 0.0;
                    for (int k = 0; k < len; k++)
                    {
                        if (k + j - r >= 0 && k + j - r < height)
                        {
                            pix = tmpimage[(j + k - r) * width + i];
                        }
                        else
                        {
                            pix = tmpimage[j * width + i];
                        }
                        sum += pix * kernel[k];

                    }
                    // The weighted average is rounded and stored as ushort.
                    dstA[j * width + i] = (ushort)(sum + 0.5);
                }
            }
        }

        public void UbGaussSmoothing8U(IDataFrame src, IDataFrame dst, double sigma, FrameMask activeMask)
        {
            // A null mask means every pixel is active, so the unmasked overload handles it.
            if (activeMask == null)
            {
                UbGaussSmoothing8U(src, dst, sigma);
                return;
            }

            int height = src.Height;
            int width = src.Width;

            int len = GKernel_1D(sigma);
            int r = len / 2;

            if (tmpimage == null || tmpimage.GetLength(0) != width * height)
            {
                tmpimage = new int[width * height];
            }

            double sum;
            int pix;
            //Convolution along image width (rows)
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Inactive pixels get 0 in dst and are never computed. Their tmpimage entries
                    // are left as they were, which is why the column pass also substitutes for
                    // inactive taps instead of reading them.
                    if (activeMask.Get(x, y) == false)
                    {
                        dst.Set(x, y, 0);
                        continue;
                    }

                    sum = 0.0;
                    for (int k = 0; k < len; k++)
                    {
                        // A tap that is off the image or on an inactive pixel is replaced by the
                        // centre pixel, so masked-out values never bleed into active ones.
                        if (k + x - r >= 0 && k + x - r < width && activeMask.Get(k + x - r, y))
                        {
                            pix = src.Get(k + x - r, y);
                        }
                        else
                        {
                            pix = src.Get(x, y);
                        }
                        sum += pix * kernel[k];
                    }
                    tmpimage[y * width + x] = (int)(sum + 0.5);
                }
            }
            //Convolution along image height (columns)
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (activeMask.Get(x, y) == false)
                    {
                        dst.Set(x, y, 0);
                        continue;
                    }

                    sum = 0.0;
                    for (int k = 0; k < len; k++)
                    {
                        if (k + y - r >= 0 && k + y - r < height && activeMask.Get(x, k + y - r))
                        {
                            pix = tmpimage[(k + y - r) * width + x];
                        }
                        else
                        {
                            pix = tmpimage[y * width + x];
                        }
                        sum += pix * kernel[k];
                    }
                    // Only active pixels reach this write, fed by the row pass through tmpimage.
                    dst.Set(x, y, (ushort)(sum + 0.5));
                }
            }
        }

        /// <summary>
        /// Returns 1 + 2·ceil(2.5·sigma), which is always odd, so the kernel has a single centre at
        /// index len/2.
        /// </summary>
        int GKernel_1D(double sigma)
        {
            int len = 1 + ((int)Math.Ceiling(SIGMA_FACTOR * sigma) << 1);
            int off = len >> 1;

            // The array is reused when the length matches. Different sigmas can share a length
            // (1.0 and 1.1 both give 7), so the weights below are recomputed on every call.
            if (kernel == null || kernel.GetLength(0) != len)
            {
                kernel = new double[len];

                for (int i = 0; i < off + 1; i++)
                {
                    kernel[off - i] = kernel[off + i] = Gauss_1D(sigma, i);
                }
            }
            double sum = 0.0;
            for (int i = 0; i < off + 1; i++)
            {
                kernel[off - i] = kernel[off + i] = Gauss_1D(sigma, i);
                // The centre weight is counted once and every other weight twice, once for each
                // side.
                sum += kernel[off - i] + (i != 0 ? kernel[off + i] : 0.0);
            }
            for (int i = 0; i < len; i++)
            {
                // After this division the weights sum to 1.
                kernel[i] /= sum;
            }

            return len;
        }

        double Gauss_1D(double sigma, double x)
        {
            // Density of a normal distribution with mean 0 and standard deviation sigma, taken at
            // x.
            return Math.Exp(-(x * x) / (2 * sigma * sigma)) / (sigma * SQRT_2PI);
        }
    }
}
