/*
 * A character of the pixel font the 2D image prints pressure values with: its ink pixels and its
 * width (one blank column after the ink). The alphabet holds the digits and the point, in that
 * order. The small sizes use the built-in 5-pixel-high font (rows of '#' for ink and '.', split
 * by '|'); the larger ones are drawn with a font and cut to their ink columns. PrintSymbol puts
 * the ink, black, into a 32-bit image buffer, clipped to the image.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;

namespace Golf.Player._2D
{
    public class Symbol
    {
        public const string alphabet = "0123456789.";

        public static readonly string[] SmallFont6 =
        {
            "###|#.#|#.#|#.#|###", ".#.|##.|.#.|.#.|###", "###|..#|###|#..|###", "###|..#|.##|..#|###",
            "#.#|#.#|###|..#|..#", "###|#..|###|..#|###", "###|#..|###|#.#|###", "###|..#|.#.|.#.|.#.",
            "###|#.#|###|#.#|###", "###|#.#|###|..#|###", ".|.|.|.|#"
        };

        private readonly int _width;
        private readonly int _height;
        private readonly bool[] _ink;

        private Symbol(int width, int height, bool[] ink)
        {
            _width = width;
            _height = height;
            _ink = ink;
        }

        public static Symbol[] getSymbols(string[] font)
        {
            return font.Select(rows =>
            {
                var lines = rows.Split('|');
                return new Symbol(lines[0].Length, lines.Length, string.Concat(lines).Select(c => c == '#').ToArray());
            }).ToArray();
        }

        public static Symbol[] getSymbols(Font font, string alphabet)
        {
            return alphabet.Select(c => draw(font, c)).ToArray();
        }

        public static int getAlphabetInd(char c)
        {
            return alphabet.IndexOf(c);
        }

        public int getWidth()
        {
            return _width + 1;
        }

        public void PrintSymbol(byte[] buf, int width, int height, int x, int y)
        {
            for (var row = 0; row < _height; row++)
            {
                for (var column = 0; column < _width; column++)
                {
                    int px = x + column, py = y + row;
                    if (!_ink[row * _width + column] || px < 0 || py < 0 || px >= width || py >= height)
                        continue;

                    var index = (py * width + px) * 4;
                    buf[index] = buf[index + 1] = buf[index + 2] = 0;
                    buf[index + 3] = 255;
                }
            }
        }

        private static Symbol draw(Font font, char c)
        {
            var height = (int)Math.Ceiling(font.GetHeight());
            using (var bitmap = new Bitmap(height * 2, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    graphics.DrawString(c.ToString(), font, Brushes.Black, 0, 0);
                }

                var columns = Enumerable.Range(0, bitmap.Width)
                    .Where(x => Enumerable.Range(0, height).Any(y => bitmap.GetPixel(x, y).R < 128)).ToList();
                var left = columns.DefaultIfEmpty(0).First();
                var width = columns.DefaultIfEmpty(0).Last() - left + 1;
                var ink = new bool[width * height];
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                        ink[y * width + x] = bitmap.GetPixel(left + x, y).R < 128;
                return new Symbol(width, height, ink);
            }
        }
    }
}
