/*
 * Converts an object to UTF-8 JSON bytes and back, with Newtonsoft.Json's default settings for
 * both directions.
 */
using System.Text;
using Newtonsoft.Json;

namespace BrisaVo.App.Serialization
{
    /// <summary>
    /// JSON in UTF-8 through Newtonsoft.Json.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        public byte[] ToBytes(object model) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));

        public T Deserialize<T>(byte[] data) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
    }
}
