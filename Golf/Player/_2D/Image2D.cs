/*
 * Renders one pressure data frame as an image. PrepareImageData sizes the image from the aspect
 * and zoom preferences, finds which frame cells fall inside the display rectangle, rasterizes
 * those cells through the colour palette, reorders the pixels for flip and rotation into a byte
 * buffer and, when text is on, prints each cell's value into that buffer with raster font glyphs.
 * PrepareBitmap hands that data to its overload that takes it, then, by application type, returns
 * the bitmap as is, adds centre-of-gravity drawing, or composes it onto a larger canvas over a
 * background image. The glyph tables are built once per instance and reused for every frame.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Golf.Apps;
using Golf.Bl;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Player._2D;
using Golf.Player._2D.Cog;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Properties;
using BrisaVo.App;
using BrisaVo.App.Extensions;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using FrameRasterizer = BrisaVo.App.Visualization.FrameRasterizer;

namespace Golf.Player._2D
{
    public partial class Image2D
    {
        /// <summary>
        /// The preferences object is shared: every step reads flip, rotation and text flags from
        /// it, and CalculateImageSize overwrites its ZoomCoef on every frame.
        /// </summary>
        private readonly DrawPreferences2D _settings;
        /// <summary>
        /// Font sizes in pixels; they index the glyph table directly, so sizes 0 to 5 have no
        /// entry.
        /// </summary>
        private const int MIN_FONT_SIZE = 6;
        private const int MAX_FONT_SIZE = 30;
        /// <summary>
        /// Bounds on the image size before it is halved, so the size returned by CalculateImageSize
        /// lies between 5x5 and 3000x2000.
        /// </summary>
        private const int MAX_WIDTH = 6000;
        private const int MAX_HEIGHT = 4000;
        private const int MIN_WIDTH = 10;
        private const int MIN_HEIGHT = 10;
        /// <summary>
        /// Glyph sets indexed by font size, built on the first GetAlphabets call and kept for the
        /// lifetime of this instance.
        /// </summary>
        private Symbol[][] _rasterAlphabets;

        /// <summary>
        /// Null unless DrawCenterOfGravity was set at construction.
        /// </summary>
        private readonly CogDrawerInsideLeg _cogDrawerInsideLeg;
        private readonly IFrameOffsetter _frameOffsetter;

        public Image2D(DrawPreferences2D settings, IFormulaPack formulaPack)
        {
            _settings = settings;
            _frameOffsetter = SdkServiceLocator.FrameOffsetter();
            // Returning here leaves the centre-of-gravity drawer null, which the default branch of
            // PrepareBitmap tolerates through a null-conditional call.
            if (!settings.DrawCenterOfGravity) return;

            _cogDrawerInsideLeg = new CogDrawerInsideLeg(settings, formulaPack);
        }

        /// <summary>
        /// Builds the frame image and finishes it according to appType. Flip flags come from the
        /// global application settings rather than from the drawing preferences, and the sensor
        /// size of the session's device feeds the aspect correction. Every branch returns the cell
        /// size in pixels that the image was drawn with.
        /// </summary>
        public Image2DData PrepareBitmap(IDataFrame frame, ColorPalette palette, FrameMask activeMask, DrawnMaskCollection selections, Rectangle displayRectangle, int position, bool drawCogInsideLeg, double studentWeight, ISession session, AppCurrentType appType)
        {
            var appSetting = AppSetting.Create();
            var flipHorizontal = appSetting.BoardFlipHorizontal;
            var flipVertical = appSetting.BoardFlipVertical;
            var imageData = PrepareImageData(frame, palette, activeMask, displayRectangle, studentWeight, new SensorSize(session.Device));

            var bitmap = PrepareBitmap(imageData);

            switch (appType)
            {
                case AppCurrentType.Sessions:
                {
                    // The Sessions canvas is a third wider and twice as tall as the frame image,
                    // which is centred in it; cellSize is whole pixels per frame column. For a
                    // frame 48 cells wide at 10 px per cell the canvas is 640 wide, so unflipped
                    // xPos = (640 - 480) / 2 - 6 * 10 = 20, and flipped xPos = (640 + 480) / 2 - 2
                    // * 10 = 540.
                    var width = bitmap.Width * 4 / 3;
                    var height = bitmap.Height * 2;
                    var cellSize = bitmap.Width / frame.Width;
                    var sign = flipHorizontal ? -1 : 1;
                    var dxPix = sign > 0 ? 6 : 2;
                    double xPos = (width - sign * bitmap.Width) / 2 - dxPix * cellSize;
                    var resultBitmap = new Bitmap(width, height);
                    using (var graphics = Graphics.FromImage(resultBitmap))
                    {
                        graphics.Clear(Color.Black);

                        // The background follows LinearBg and the horizontal flip, and is
                        // stretched to the same centred rectangle the frame image will occupy.
                        var bg = appSetting.LinearBg
                            ? appSetting.BoardFlipHorizontal ? Resources.linesLeft2 : Resources.linesRight2
                            : appSetting.BoardFlipHorizontal ? Resources.circlesLeft2 : Resources.circlesRight2;
                        graphics.DrawImage(bg,
                            new Rectangle((width - bitmap.Width) / 2, (height - bitmap.Height) / 2, bitmap.Width, bitmap.Height));

                        // Drawing onto the frame image has to happen before it is copied onto the
                        // canvas, or the marks would not appear in the result.
                        if (drawCogInsideLeg)
                            _cogDrawerInsideLeg.DrawPitcher(frame, displayRectangle.Size, bitmap, position, imageData, flipHorizontal, flipVertical, session);

                        // Pixels of this grey, within a summed channel difference of 2, become
                        // fully transparent so the background shows through the frame image.
                        var transparentColor = Color.FromArgb(255, 44, 44, 44);
                        MakeTransparent(bitmap, transparentColor, 2);

                        graphics.DrawImage(bitmap, new Rectangle((width - bitmap.Width) / 2, (height - bitmap.Height) / 2, bitmap.Width, bitmap.Height));

                        // A translucent white strip eight cells wide and as tall as the frame
                        // image, starting at xPos.
                        graphics.FillRectangle(new SolidBrush(Color.FromArgb(200, 255, 255, 255)),
                            new Rectangle((int)(xPos), (height - bitmap.Height) / 2, 8 * cellSize, bitmap.Height));
                    }
                    // Only its copy in the wider image is shown.
                    bitmap.Dispose();

                    return new Image2DData() { Bitmap = resultBitmap,UnitDrawSize = imageData.UnitDrawSize};
                }
                // Studio and General get the plain frame image with no centre-of-gravity drawing.
                case AppCurrentType.Studio:
                    return new Image2DData() { Bitmap = bitmap, UnitDrawSize = imageData.UnitDrawSize }; 
                case AppCurrentType.General:
                    return new Image2DData() { Bitmap = bitmap, UnitDrawSize = imageData.UnitDrawSize };
                default:
                    // Any other app type draws batters' centre of gravity on the frame image,
                    // skipped when the drawer was never created.
                    _cogDrawerInsideLeg?.DrawBatters(frame, displayRectangle.Size, bitmap, position, imageData, flipHorizontal, flipVertical, session);
                    return new Image2DData() { Bitmap = bitmap, UnitDrawSize = imageData.UnitDrawSize };
            }
        }

        /// <summary>
        /// Clears alpha in place on bmp and returns the same object. Each 4-byte group is read as
        /// blue, green, red, alpha, so a 32-bit pixel format is assumed, and the whole stride,
        /// padding included, is scanned. A pixel turns transparent when the sum of absolute channel
        /// differences from col is at most delta: against (44,44,44) with delta 2, a pixel
        /// (45,44,43) scores 2 and is cleared, while (47,44,44) scores 3 and is kept.
        /// </summary>
        public static Bitmap MakeTransparent(Bitmap bmp, Color col, int delta)
        {
            var bits = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
            var byteCount = bits.Height * bits.Stride;
            var bmpBytes = new byte[byteCount];
            System.Runtime.InteropServices.Marshal.Copy(bits.Scan0, bmpBytes, 0, bmpBytes.Length);

            for (int i = 0; i < byteCount; i += 4)
            {
                if (Math.Abs(bmpBytes[i] - col.B) + Math.Abs(bmpBytes[i + 1] - col.G) + Math.Abs(bmpBytes[i + 2] - col.R) <= delta)
                {
                    bmpBytes[i + 3] = 0;
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(bmpBytes, 0, bits.Scan0, bmpBytes.Length);
            bmp.UnlockBits(bits);

            return bmp;
        }

        /// <summary>
        /// The order matters: visible cells are computed first, frame and mask are cut to them,
        /// rasterized into an unrotated pixel array, reordered for flip and rotation, and only then
        /// given text, since DrawPressure writes into the already reordered buffer.
        /// </summary>
        private ImageVisiblePars PrepareImageData(IDataFrame frame, ColorPalette palette, FrameMask activeMask, 
            Rectangle displayRectangle, double studentWeight, SensorSize sensorSize)
        {
            var vis = CalculateVisiblePars(_settings, displayRectangle, frame.Size, GetAlphabets(), sensorSize);
            var cutted = _frameOffsetter.ApplyOffsetAndCut(frame, vis.VisiblePartOfDataFrame.Location, vis.VisiblePartOfDataFrame.Size);
            // The mask is cut to the same rectangle so its cells line up with the cut frame; a
            // null mask stays null and means every cell is drawn.
            var cuttedMask = activeMask?.applyOffsetAndCut(vis.VisiblePartOfDataFrame.Location, vis.VisiblePartOfDataFrame.Size);
            // Every pixel starts as palette entry 12, so anything the rasterizer leaves untouched
            // keeps that colour.
            var pixels = Enumerable.Repeat(palette.getArgbColor(12), vis.VizSize.Capacity()).ToArray();
            FrameRasterizer.rasterizeWoFlipAndRotate(cutted, _settings, palette, pixels, vis.VizSize, cuttedMask, 
                studentWeight, null);
            var buffer = FillBuffer(_settings, pixels, vis.VizSize);
            if (_settings.DrawText)
                DrawPressure(buffer, cutted, cuttedMask, vis, _settings);
            vis.Buffer = buffer;
            return vis;
        }

        /// <summary>
        /// Returns a new bitmap scaled to width by height; the caller owns it and img is left
        /// unchanged.
        /// </summary>
        public static Bitmap ResizeImage(Image img, int width, int height)
        {
            var b = new Bitmap(width, height);
            using (var g = Graphics.FromImage(b))
            {
                g.DrawImage(img, 0, 0, width, height);
            }
            return b;
        }

        /// <summary>
        /// Reads the image as 32-bit RGB so each int holds one pixel; the array has stride * height
        /// / 4 entries, row padding included.
        /// </summary>
        private static int[] BmpToBytes_Unsafe(Bitmap bmp)
        {
            // Lock the bitmap's bits.  
            var bmpData = bmp.LockBits(new Rectangle(new Point(), bmp.Size), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);

            // Get the address of the first line.
            var ptr = bmpData.Scan0;

            // Declare an array to hold the bytes of the bitmap.   
            var bytes = bmpData.Stride * bmp.Height;
            var rgbValues = new int[bytes / 4];

            // Copy the RGB values into the array.
            System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes / 4);
            bmp.UnlockBits(bmpData);

            return rgbValues;
        }

        /// <summary>
        /// Builds the glyph table on the first call and returns the cached one afterwards.
        /// </summary>
        private Symbol[][] GetAlphabets()
        {
            return _rasterAlphabets
                   ?? (_rasterAlphabets = CreateAlphabets());
        }

        /// <summary>
        /// Sizes 6, 7 and 8 all get the same predefined small glyph set, while sizes 9 to 30 are
        /// rendered from the Small Fonts face at that pixel height. The table has MAX_FONT_SIZE + 1
        /// rows so a font size can be used as the index directly.
        /// </summary>
        private Symbol[][] CreateAlphabets()
        {
            var rasterAlphabets = new Symbol[MAX_FONT_SIZE + 1][];
            for (var fontSize = MIN_FONT_SIZE; fontSize <= MAX_FONT_SIZE; fontSize++)
            {
                rasterAlphabets[fontSize] = new Symbol[11];
                var font = new Font("Small Fonts", fontSize, GraphicsUnit.Pixel);
                if (fontSize < 9)
                    rasterAlphabets[fontSize] = Symbol.getSymbols(Symbol.SmallFont6);
                else
                    rasterAlphabets[fontSize] = Symbol.getSymbols(font, Symbol.alphabet);
            }

            return rasterAlphabets;
        }

        /// <summary>
        /// Copies the int pixels into a byte buffer four bytes each, applying flip and rotation
        /// through the order in which rows and columns are read. Without flip at 0 degrees rows are
        /// copied as they are; without flip at any other angle rows and columns are both read
        /// backwards; with flip at 0 degrees each row is mirrored, so a b c becomes c b a; with
        /// flip at any other angle only the row order is reversed. pixels must hold at least
        /// visSize.Width * visSize.Height entries.
        /// </summary>
        private unsafe byte[] FillBuffer(DrawPreferences2D dp, int[] pixels, Size visSize)
        {
            var buf = new byte[pixels.Length << 2];

            var width = visSize.Width;
            var height = visSize.Height;

            fixed (int* pintbuf = pixels)
            {
                fixed (byte* bp = buf)
                {
                    // Writing whole ints through this pointer stores each pixel in the machine's
                    // byte order.
                    var intbuf = (int*)bp;
                    if (!dp.Flip)
                    {
                        if (dp.RotateDegree == 0)
                        {
                            for (int ih = 0, ii = 0; ih < height; ih++)
                                for (var iw = 0; iw < width; iw++, ii++)
                                    intbuf[ii] = pixels[ih * width + iw];
                        }
                        else
                        {
                            for (int ih = height - 1, ii = 0; ih >= 0; ih--)
                                for (var iw = width - 1; iw >= 0; iw--, ii++)
                                    intbuf[ii] = pixels[ih * width + iw];
                        }
                    }
                    else
                    {
                        if (dp.RotateDegree == 0)
                        {
                            for (int ih = 0, ii = 0; ih < height; ih++)
                                for (var iw = width - 1; iw >= 0; iw--, ii++)
                                    intbuf[ii] = pixels[ih * width + iw];

                        }
                        else
                        {
                            for (int ih = height - 1, ii = 0; ih >= 0; ih--)
                                for (var iw = 0; iw < width; iw++, ii++)
                                    intbuf[ii] = pixels[ih * width + iw];
                        }
                    }
                }
            }

            return buf;
        }

        /// <summary>
        /// Turns the display rectangle, given in pixels of the rotated image, into a range of frame
        /// cells and the matching rectangle of the unrotated frame. With a 20 by 10 frame,
        /// unrotated, at 15 px per cell (a 300 by 150 image) and a 400 by 200 display rectangle,
        /// the last cell is min(26, 19) = 19 across and min(13, 9) = 9 down, so the whole frame is
        /// visible and the screen rectangle is 300 by 150.
        /// </summary>
        private ImageVisiblePars CalculateVisiblePars(DrawPreferences2D settings, Rectangle displayRectangle, Size frameSize, Symbol[][] alphabets, SensorSize sensorSize)
        {
            var resultSize = CalculateImageSize(frameSize, settings, sensorSize);

            var sizeAfterRotating = resultSize;
            SizeF unitSize = new SizeF((float)resultSize.Width / frameSize.Width, (float)resultSize.Height / frameSize.Height);
            // At 90 or 270 degrees the image's sides and the per-cell sizes swap.
            if (settings.RotateDegree % 180 != 0)
            {
                sizeAfterRotating = new Size(resultSize.Height, resultSize.Width);
                unitSize = new SizeF((float)resultSize.Height / frameSize.Height, (float)resultSize.Width / frameSize.Width);
            }
            // Both margins are zero, so the cell range is exactly the cells the display rectangle
            // touches.
            int additCut = 0;
            int additOut = 0;

            var firstCell = new Point(Math.Max((int)(displayRectangle.X / unitSize.Width - additOut), 0),
                               Math.Max((int)(displayRectangle.Y / unitSize.Height - additOut), 0));
            // The upper clamp uses the frame dimension that lies along each screen axis after
            // rotation.
            var lastCell = (settings.RotateDegree % 180 == 0)
                            ? new Point((int)Math.Min(displayRectangle.Right / unitSize.Width + additCut + additOut, frameSize.Width - 1),
                                (int)Math.Min(displayRectangle.Bottom / unitSize.Height + additCut + additOut, frameSize.Height - 1))
                            : new Point((int)Math.Min(displayRectangle.Right / unitSize.Width + additCut + additOut, frameSize.Height - 1),
                                (int)Math.Min(displayRectangle.Bottom / unitSize.Height + additCut + additOut, frameSize.Width - 1));
            Point startPixel = new Point((int)(firstCell.X * unitSize.Width), (int)(firstCell.Y * unitSize.Height));
            Point endPixel = new Point((int)((lastCell.X + 1) * unitSize.Width + additCut), (int)((lastCell.Y + 1) * unitSize.Height + additCut));
            Rectangle visiblePart = Rectangle.Empty;

            var width = lastCell.X - firstCell.X + 1;
            var height = lastCell.Y - firstCell.Y + 1;

            // The crop cannot run past the edge of the whole image.
            var maxBmpWidth = Math.Min(sizeAfterRotating.Width - startPixel.X, endPixel.X - startPixel.X);
            var maxBmpHeight = Math.Min(sizeAfterRotating.Height - startPixel.Y, endPixel.Y - startPixel.Y);

            var screenRectangle = new Rectangle(startPixel.X, startPixel.Y, maxBmpWidth, maxBmpHeight);

            // Maps the cell range back into unrotated, unflipped frame coordinates for cutting.
            // With flip at 0 degrees, cells 0 to 13 of a 20 wide frame map to columns 6 to 19. A
            // RotateDegree other than 0, 90, 180 or 270 leaves the rectangle empty.
            if (settings.Flip)
            {
                switch (settings.RotateDegree)
                {
                    case 0:
                        visiblePart = new Rectangle((frameSize.Width - lastCell.X - 1), firstCell.Y, width, height);
                        break;
                    case 90:
                        visiblePart = new Rectangle(frameSize.Width - lastCell.Y - 1, frameSize.Height - lastCell.X - 1, height, width);
                        break;
                    case 180:
                        visiblePart = new Rectangle(firstCell.X, frameSize.Height - lastCell.Y - 1, width, height);
                        break;
                    case 270:
                        visiblePart = new Rectangle(firstCell.Y, firstCell.X, height, width);
                        break;
                }
            }
            else
            {
                switch (settings.RotateDegree)
                {
                    case 0:
                        visiblePart = new Rectangle(firstCell.X, firstCell.Y, width, height);
                        break;
                    case 90:
                        visiblePart = new Rectangle(firstCell.Y, frameSize.Height - lastCell.X - 1, height, width);
                        break;
                    case 180:
                        visiblePart = new Rectangle(frameSize.Width - lastCell.X - 1, frameSize.Height - lastCell.Y - 1, width, height);
                        break;
                    case 270:
                        visiblePart = new Rectangle(frameSize.Width - lastCell.Y - 1, firstCell.X, height, width);
                        break;
                }
            }
            // The rasterizer works in unrotated orientation, so the crop's sides swap back at 90
            // or 270 degrees.
            Size sizeAfterOffset = settings.RotateDegree % 180 == 0
                                       ? new Size(screenRectangle.Width, screenRectangle.Height)
                                       : new Size(screenRectangle.Height, screenRectangle.Width);

            var fontsize = GetFontSize(unitSize.Width, alphabets);

            return new ImageVisiblePars(visiblePart, screenRectangle, sizeAfterOffset)
            {
                Size = new Size(resultSize.Width, resultSize.Height),
                UnitDrawSize = unitSize,
                FontSize = fontsize,
                SizeOfDataFrame = frameSize,
                Alphabet = alphabets[fontsize]
            };
        }

        /// <summary>
        /// Prints each cell's value, divided by the frame's Scale, at the position that cell
        /// occupies in the reordered buffer. The mask test reads the same source cell as the value,
        /// so masked-out cells get no number. At 0 and 180 degrees column j runs along x; at 90 and
        /// 270 degrees the axes swap and row i runs along x.
        /// </summary>
        private void DrawPressure(byte[] buffer, IDataFrame frame, FrameMask mask, ImageVisiblePars vis, DrawPreferences2D settings)
        {
            if (frame == null) return;

            // At 15 px per cell this truncates to 0 px; at 40 px it moves the text 2 px down.
            var offsetY = (int)(0.05 * vis.UnitDrawSize.Height); //offset from center

            var width = frame.Width;
            var height = frame.Height;
            var coefV = 1.0/ frame.Scale;
            if (settings.Flip)
            {
                switch (settings.RotateDegree)
                {
                    case 0:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(width - j - 1, i))
                                {
                                    var data = coefV * frame.Get(width - j - 1, i);
                                    DrawNumbers(buffer, (int)(j * vis.UnitDrawSize.Width), (int)(i * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }

                        break;
                    case 180:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(j, height - i - 1))
                                {
                                    var data = coefV * frame.Get(j, height - i - 1);
                                    DrawNumbers(buffer, (int)(j * vis.UnitDrawSize.Width), (int)(i * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }

                        break;
                    case 90:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(width - j - 1, height - i - 1))
                                {
                                    var data = coefV * frame.Get(width - j - 1, height - i - 1);
                                    DrawNumbers(buffer, (int)(i * vis.UnitDrawSize.Width), (int)(j * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }

                        break;
                    case 270:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(j, i))
                                {
                                    var data = coefV * frame.Get(j, i);
                                    DrawNumbers(buffer, (int)(i * vis.UnitDrawSize.Width), (int)(j * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }
                        break;
                }

            }
            else
            {
                switch (settings.RotateDegree)
                {
                    case 0:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(j, i))
                                {
                                    var data = coefV * frame.Get(j, i);
                                    DrawNumbers(buffer, (int)(j * vis.UnitDrawSize.Width), (int)(i * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }

                        break;
                    case 180:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(width - j - 1, height - i - 1))
                                {
                                    var data = coefV * frame.Get(width - j - 1, height - i - 1);
                                    DrawNumbers(buffer, (int)(j * vis.UnitDrawSize.Width), (int)(i * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }

                        break;
                    case 90:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(j, height - i - 1))
                                {
                                    var data = coefV * frame.Get(j, height - i - 1);
                                    DrawNumbers(buffer, (int)(i * vis.UnitDrawSize.Width), (int)(j * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }

                        break;
                    case 270:
                        for (var i = 0; i < height; i++)
                            for (var j = 0; j < width; j++)
                                if (mask == null || mask.Get(width - j - 1, i))
                                {
                                    var data = coefV * frame.Get(width - j - 1, i);
                                    DrawNumbers(buffer, (int)(i * vis.UnitDrawSize.Width), (int)(j * vis.UnitDrawSize.Height + offsetY), data, vis);
                                }
                        break;
                }
            }


        }

        /// <summary>
        /// Formats one value and centres it in the cell starting at x0, y0, or skips it when it
        /// cannot fit. Values below 1000 keep at most one decimal, written with a dot by the
        /// invariant culture to match the dot glyph; larger values are truncated to whole numbers.
        /// Width is estimated with every digit as wide as glyph 0: with 7 px digits and a 3 px dot,
        /// "12.3" needs 24 px and fits a 30 px cell, but in a 20 px cell it becomes "12" at 14 px.
        /// </summary>
        private void DrawNumbers(byte[] buf, int x0, int y0, double data, ImageVisiblePars vis)
        {
            int width = (int)vis.UnitDrawSize.Width, height = (int)vis.UnitDrawSize.Height;

            // symbols here id index beginning from 1, but ID in alphabet: 0
            var str = data < 1000 ? (data).ToString("#0.#", CultureInfo.InvariantCulture) : ((int)data).ToString();

            //calculate width
            Symbol[] symbols = vis.Alphabet;
            var digitWidth = symbols[0].getWidth(); //number width
            var pointWidth = symbols[10].getWidth(); //symbol "." width

            int dx;
            if (str.Contains("."))
                dx = (str.Length - 1) * digitWidth + pointWidth;
            else
                dx = str.Length * digitWidth;

            if (dx >= width || vis.FontSize >= height)
            {
                if (str.Contains("."))
                {
                    // Rounds half up for positive values, so 12.5 becomes 13.
                    var rounded = (int)(data + 0.5);
                    str = rounded.ToString();
                    dx = str.Length * digitWidth;
                }

                // A cell too narrow even for the whole number, or no taller than the font, stays
                // blank.
                if (dx >= width || vis.FontSize >= height)
                    return;
            }

            // A 24 px text in a 30 px cell starts 3 px in.
            x0 += (width - dx) / 2;
            y0 += (height - vis.FontSize) / 2;

            foreach (char character in str)
            {
                var index = Symbol.getAlphabetInd(character);
                Symbol symbol = symbols[index];
                // Glyphs are printed into the buffer using the screen rectangle's size as its
                // dimensions, each advancing x by its own width.
                symbol.PrintSymbol(buf, vis.Screen.Width, vis.Screen.Height, x0, y0);
                x0 += symbol.getWidth();
            }
        }

        /// <summary>
        /// Zoom is reset to 30 pixels per cell before aspect correction, and the value finally used
        /// is stored back into settings. The horizontal aspect is multiplied by the sensor's aspect
        /// multiplier. Clamping one side recomputes the zoom and the other side from it, keeping
        /// proportions: a frame 250 cells wide at aspect 1 would be 7500 wide, so zoom becomes 6000
        /// / 250 = 24. The result is halved, so a 20 by 10 frame at aspect 1 gives 300 by 150.
        /// </summary>
        private Size CalculateImageSize(Size frameSize, DrawPreferences settings, SensorSize sensorSize)
        {
            settings.ZoomCoef = 30;

            double x = settings.AspectX * sensorSize.SensorAspectMultiplier;
            double y = settings.AspectY;

            double z = settings.ZoomCoef;
            var resx = (int)(x * z * frameSize.Width);
            var resy = (int)(y * z * frameSize.Height);
            if (resx > MAX_WIDTH)
            {
                resx = MAX_WIDTH;
                settings.ZoomCoef = resx / (x * frameSize.Width);
                resy = (int)(y * settings.ZoomCoef * frameSize.Height);
            }
            else if (resx < MIN_WIDTH)
            {
                resx = MIN_WIDTH;
                settings.ZoomCoef = resx / (x * frameSize.Width);
                resy = (int)(y * settings.ZoomCoef * frameSize.Height);
            }

            if (resy > MAX_HEIGHT)
            {
                resy = MAX_HEIGHT;
                settings.ZoomCoef = resy / (y * frameSize.Height);
                resx = (int)(x * settings.ZoomCoef * frameSize.Width);
            }
            else if (resy < MIN_HEIGHT)
            {
                resy = MIN_HEIGHT;
                settings.ZoomCoef = resy / (y * frameSize.Height);
                resx = (int)(x * settings.ZoomCoef * frameSize.Width);
            }

            return new Size(resx / 2, resy / 2);
        }

        /// <summary>
        /// Picks the largest size below MAX_FONT_SIZE at which four digits plus a dot fit within
        /// 1.05 times the cell width, stopping at MIN_FONT_SIZE even if that still does not fit.
        /// For a 15 px cell the limit is 15.75 px, so a size whose digit is 3 px and dot 2 px (4 *
        /// 3 + 2 = 14) is accepted.
        /// </summary>
        private int GetFontSize(float unitDrawWidth, Symbol[][] alphabets)
        {
            var fontSize = MAX_FONT_SIZE;
            Symbol symbol;
            Symbol symbolWithDot;

            do
            {
                fontSize--;// assume that symbol.width + 0.05*dx < unitDrawWidth
                symbol = alphabets[fontSize][0];
                symbolWithDot = alphabets[fontSize][10];
                // #.# = symbol + symbolWithDot + symbol
                // #### ~ symbol*4
            } while (fontSize > MIN_FONT_SIZE && symbol.getWidth() * 4 + symbolWithDot.getWidth() > 1.05 * unitDrawWidth);
            return fontSize;
        }
    }

    /// <summary>
    /// Carries the layout from CalculateVisiblePars through rasterization and text drawing to the
    /// caller, together with the finished pixel buffer.
    /// </summary>
    public class ImageVisiblePars
    {
        /// <summary>
        /// The crop in pixels of the rotated image; its width and height are the dimensions of
        /// Buffer.
        /// </summary>
        public Rectangle Screen { get; }
        /// <summary>Oversized rectangle for rotate</summary>
        public Rectangle VisiblePartOfDataFrame { get; }
        /// <summary>
        /// The crop's size in unrotated orientation, used as the rasterization size.
        /// </summary>
        public Size VizSize { get; }
        /// <summary>
        /// Size of the whole image before cropping.
        /// </summary>
        public Size Size { get; set; }
        /// <summary>
        /// Pixels per frame cell along each screen axis.
        /// </summary>
        public SizeF UnitDrawSize { get; set; }
        public int FontSize { get; set; }
        /// <summary>Not rotated</summary>
        public Size SizeOfDataFrame { get; set; }
        public Symbol[] Alphabet { get; set; }
        public byte[] Buffer { get; set; }

        public ImageVisiblePars(Rectangle frame, Rectangle screen, Size vizSize)
        {
            VisiblePartOfDataFrame = frame;
            Screen = screen;
            VizSize = vizSize;
        }
    }
}
