using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Masks
{
    /// <summary>
    /// The selections of a session in order; the first one covers the whole frame.
    /// </summary>
    [SerializationGuid("2286007E-AE88-471F-8148-B69EFE0C7009")]
    [SerializationVersion(1)]
    public class DrawnMaskCollection : IMxSerializable
    {
        private static readonly Color[] COLORS = { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Magenta, Color.Cyan };

        private readonly List<DrawnMask> _masks = new List<DrawnMask>();

        public IList<DrawnMask> Masks => _masks;
        public int Count => _masks.Count;
        public DrawnMask this[int index] => _masks[index];

        public DrawnMaskCollection()
        {
        }

        public DrawnMaskCollection(DrawnMask first)
        {
            _masks.Add(first);
        }

        protected DrawnMaskCollection(MxSerializationInfo info)
        {
            _masks.AddRange((DrawnMask[]) info.GetValue("masks"));
        }

        public void Add(DrawnMask mask) => _masks.Add(mask);
        public void Remove(DrawnMask mask) => _masks.Remove(mask);
        public void RemoveAt(int index) => _masks.RemoveAt(index);

        /// <summary>
        /// Null when no selection has the name.
        /// </summary>
        public DrawnMask GetByName(string name) => _masks.FirstOrDefault(m => m.Name == name);

        public Color GetNextColor() => COLORS[_masks.Count % COLORS.Length];

        /// <summary>
        /// Takes the other collection's selections; the collection may be this one.
        /// </summary>
        public void ReplaceBy(DrawnMaskCollection other)
        {
            var masks = other._masks.ToList();
            _masks.Clear();
            _masks.AddRange(masks);
        }

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("masks", _masks.ToArray());
        }
    }
}
