/*
 * Declares JSON serialization of models to byte arrays and back, and conversion of single values
 * to strings and back.
 */
namespace BrisaVo.App.Serialization
{
    public interface IJsonSerializer
    {
        byte[] ToBytes(object model);
        T Deserialize<T> (byte[] data);
    }

    public interface IValueSerializer
    {
        string Serialize(object value);
        object Deserialize(string valueStr);
    }
}
