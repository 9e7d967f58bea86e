/*
 * Stores a Color as its Name string and rebuilds it with Color.FromName.
 */
using System.Drawing;

namespace BrisaVo.App.Serialization
{
    internal class ColorValueSerializer : IValueSerializer
    {
        public string Serialize(object value) => ((Color) value).Name;

        public object Deserialize(string valueStr) => Color.FromName(valueStr);
    }
}
