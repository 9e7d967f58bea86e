// Stands in for the board maker's SDK: a mask of frame cells (true = the cell counts), row-major
// like the frame (index y * Width + x).
using System.Drawing;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    [SerializationGuid("6A0F3B52-3C1E-4F0B-9E1A-57A2C1D0F102")]
    [SerializationVersion(1)]
    public class FrameMask : IMxSerializable
    {
        private readonly bool[] _cells;

        /// <summary>An empty mask: no cell set.</summary>
        public FrameMask(Size size)
        {
            Size = size;
            _cells = new bool[size.Width * size.Height];
        }

        /// <summary>The cells inside the rectangle, clipped to the frame.</summary>
        public FrameMask(Size size, Rectangle rectangle) : this(size)
        {
            var area = Rectangle.Intersect(rectangle, new Rectangle(Point.Empty, size));
            for (var y = area.Top; y < area.Bottom; y++)
                for (var x = area.Left; x < area.Right; x++)
                    Set(x, y, true);
        }

        /// <summary>The cells of the frame above zero.</summary>
        public FrameMask(IDataFrame frame) : this(frame.Size)
        {
            var data = frame.GetArray();
            for (var i = 0; i < data.Length; i++)
                _cells[i] = data[i] > 0;
        }

        protected FrameMask(FrameMask other) : this(other.Size)
        {
            other._cells.CopyTo(_cells, 0);
        }

        protected FrameMask(MxSerializationInfo info) : this((Size) info.GetValue("size"))
        {
            var cells = info.Get("cells", "");
            for (var i = 0; i < cells.Length && i < _cells.Length; i++)
                _cells[i] = cells[i] == '1';
        }

        public Size Size { get; }

        public bool Get(int x, int y) => _cells[y * Size.Width + x];

        public bool Get(int index) => _cells[index];

        public void Set(int x, int y, bool value) => _cells[y * Size.Width + x] = value;

        public bool[] GetArray() => _cells;

        /// <summary>Keeps only the cells set in both masks (in place).</summary>
        public void And(FrameMask other)
        {
            for (var i = 0; i < _cells.Length; i++)
                _cells[i] = _cells[i] && other._cells[i];
        }

        /// <summary>The part of the mask of the given size that starts at offset.</summary>
        public FrameMask applyOffsetAndCut(Point offset, Size size)
        {
            var result = new FrameMask(size);
            for (var y = 0; y < size.Height; y++)
                for (var x = 0; x < size.Width; x++)
                {
                    int sx = x + offset.X, sy = y + offset.Y;
                    if (sx >= 0 && sy >= 0 && sx < Size.Width && sy < Size.Height)
                        result.Set(x, y, Get(sx, sy));
                }
            return result;
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            var cells = new char[_cells.Length];
            for (var i = 0; i < cells.Length; i++)
                cells[i] = _cells[i] ? '1' : '0';
            info.AddValue("size", Size);
            info.AddValue("cells", new string(cells));
        }
    }
}
