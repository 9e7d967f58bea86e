/*
 * Extends FrameMask with a colour, a name and two plain fields, Active and No. Saving and loading
 * go through a pair: GetObjectData writes the base cells and then the "color" and "name" keys, and
 * the protected constructor reads the same keys back after the base class reads its part.
 */
using System.Drawing;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Masks
{
    /// <summary>
    /// A named, coloured selection of frame cells, stored in session files with its cells.
    /// </summary>
    [SerializationGuid("6F316D24-8B57-41C7-9320-E732B121A691")]
    [SerializationVersion(1)]
    public class DrawnMask : FrameMask
    {
        public const string HEAL_MASK = "HealMask";
        public const string ACTIVE_MASK = "ActiveMask";

        public Color Color { get; set; }
        public string Name { get; }
        public bool Active { get; set; }
        /// <summary>
        /// GetObjectData does not write Active or No, so a mask read back from a session file has
        /// them false and 0.
        /// </summary>
        public int No { get; set; }

        public DrawnMask(Size size, Color color, string name) : base(size)
        {
            Color = color;
            Name = name;
        }

        public DrawnMask(FrameMask mask, Color color, string name) : base(mask)
        {
            Color = color;
            Name = name;
        }

        protected DrawnMask(MxSerializationInfo info) : base(info)
        {
            // Only the ARGB number is stored, so a named colour such as White comes back as an
            // unnamed colour with the same channels.
            Color = Color.FromArgb(info.GetInt32("color"));
            // A file without "name" yields a null Name.
            Name = info.Get<string>("name", null);
        }

        /// <summary>
        /// A mask with every cell selected.
        /// </summary>
        public static DrawnMask CreateFullFrameMask(Size size)
        {
            // Both loops run over the whole size, so every cell is set.
            var mask = new DrawnMask(size, Color.White, "Full");
            for (var x = 0; x < size.Width; x++)
                for (var y = 0; y < size.Height; y++)
                    mask.Set(x, y, true);
            return mask;
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("color", Color.ToArgb());
            info.AddValue("name", Name);
        }
    }
}
