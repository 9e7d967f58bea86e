/*
 * Turns bool values into text and back, using bool.ToString and bool.Parse.
 */
namespace BrisaVo.App.Serialization
{
    internal class BoolValueSerializer : IValueSerializer
    {
        public string Serialize(object value) => value.ToString();

        public object Deserialize(string valueStr) => bool.Parse(valueStr);
    }
}
