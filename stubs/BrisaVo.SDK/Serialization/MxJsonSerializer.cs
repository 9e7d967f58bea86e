// Stands in for the board maker's SDK: its object serializer, here in plain JSON (UTF-8) so that
// files can be read and written by hand. An object is {"$type": "<SerializationGuid>", "<name>":
// <value>, ...}, in the order its GetObjectData added the values. Values:
//   true/false, "text", null; whole numbers (1) are int, numbers with a point or exponent (1.0)
//   are double; an array of numbers [1, 2] is ushort[];
//   {"uint": 5}, {"double": "NaN"} (only for NaN and infinities), {"DateTime": "2024-01-31T10:00:00.0000000"},
//   {"Size": [width, height]};
//   {"$array": "<SerializationGuid of the element class>", "items": [object, ...]}: an array of objects;
//   an enum is written as its int. Reading skips // and /* */ comments.
// Reading finds each class by its SerializationGuid among the loaded assemblies (and those they
// reference) and builds it through its constructor taking an MxSerializationInfo.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.SDK.Serialization
{
    public class MxJsonSerializer : IBinarySerializer
    {
        private const string TYPE = "$type";
        private const string ARRAY = "$array";
        private const string ITEMS = "items";

        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public void Serialize(Stream stream, object graph)
        {
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteValue(writer, graph);
        }

        public object Deserialize(Stream stream)
        {
            try
            {
                using (var document = JsonDocument.Parse(stream, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
                    return ReadValue(document.RootElement);
            }
            catch (Exception e) when (!(e is MexException))
            {
                throw new MexException(ErrorCode.CorruptedFile, "The file cannot be read: " + e.Message, e);
            }
        }

        /// <summary>A copy of the values, through the file format (nested objects are new objects).</summary>
        internal static MxSerializationInfo Copy(MxSerializationInfo info)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
                WriteInfo(writer, info, null);
            using (var document = JsonDocument.Parse(stream.ToArray()))
                return ReadInfo(document.RootElement);
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case int i:
                    writer.WriteNumberValue(i);
                    break;
                case Enum e:
                    writer.WriteNumberValue(Convert.ToInt32(e, CultureInfo.InvariantCulture));
                    break;
                case uint u:
                    WriteTagged(writer, "uint", () => writer.WriteNumberValue(u));
                    break;
                case double d when double.IsFinite(d):
                    var text = d.ToString("R", CultureInfo.InvariantCulture);
                    writer.WriteRawValue(text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text);
                    break;
                case double d:
                    WriteTagged(writer, "double", () => writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture)));
                    break;
                case DateTime t:
                    WriteTagged(writer, "DateTime", () => writer.WriteStringValue(t.ToString("O", CultureInfo.InvariantCulture)));
                    break;
                case Size size:
                    WriteTagged(writer, "Size", () => writer.WriteRawValue($"[{size.Width}, {size.Height}]"));
                    break;
                case ushort[] cells:
                    writer.WriteRawValue("[" + string.Join(", ", cells) + "]");
                    break;
                case IMxSerializable serializable:
                    var info = new MxSerializationInfo();
                    serializable.GetObjectData(info);
                    WriteInfo(writer, info, GuidOf(serializable.GetType()));
                    break;
                case Array array when typeof(IMxSerializable).IsAssignableFrom(array.GetType().GetElementType()):
                    writer.WriteStartObject();
                    writer.WriteString(ARRAY, GuidOf(array.GetType().GetElementType()));
                    writer.WritePropertyName(ITEMS);
                    writer.WriteStartArray();
                    foreach (var item in array)
                        WriteValue(writer, item);
                    writer.WriteEndArray();
                    writer.WriteEndObject();
                    break;
                default:
                    throw new MexSerializationException($"A {value.GetType().Name} cannot be serialized");
            }
        }

        private static void WriteTagged(Utf8JsonWriter writer, string tag, Action writeValue)
        {
            writer.WriteStartObject();
            writer.WritePropertyName(tag);
            writeValue();
            writer.WriteEndObject();
        }

        private static void WriteInfo(Utf8JsonWriter writer, MxSerializationInfo info, string guid)
        {
            writer.WriteStartObject();
            if (guid != null)
                writer.WriteString(TYPE, guid);
            foreach (var value in info.Values)
            {
                writer.WritePropertyName(value.Key);
                WriteValue(writer, value.Value);
            }
            writer.WriteEndObject();
        }

        private static object ReadValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0
                        ? (object) element.GetInt32()
                        : element.GetDouble();
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(cell => cell.GetUInt16()).ToArray();
            }
            if (element.TryGetProperty(TYPE, out var guid))
                return Build(TypeOf(guid.GetString()), ReadInfo(element));
            if (element.TryGetProperty(ARRAY, out var elementGuid))
            {
                var items = element.GetProperty(ITEMS).EnumerateArray().Select(ReadValue).ToList();
                var array = Array.CreateInstance(TypeOf(elementGuid.GetString()), items.Count);
                for (var i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }
            var tagged = element.EnumerateObject().Single();
            switch (tagged.Name)
            {
                case "uint":
                    return tagged.Value.GetUInt32();
                case "double":
                    return double.Parse(tagged.Value.GetString(), CultureInfo.InvariantCulture);
                case "DateTime":
                    return DateTime.Parse(tagged.Value.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "Size":
                    var size = tagged.Value.EnumerateArray().Select(n => n.GetInt32()).ToArray();
                    return new Size(size[0], size[1]);
            }
            throw new MexSerializationException($"Unknown value {{\"{tagged.Name}\": ...}}");
        }

        private static MxSerializationInfo ReadInfo(JsonElement element)
        {
            var info = new MxSerializationInfo();
            foreach (var property in element.EnumerateObject())
                if (property.Name != TYPE)
                    info.AddValue(property.Name, ReadValue(property.Value));
            return info;
        }

        private static object Build(Type type, MxSerializationInfo info)
        {
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(MxSerializationInfo) }, null);
            if (constructor == null)
                throw new MexSerializationException($"{type.FullName} has no constructor taking an MxSerializationInfo");
            try
            {
                return constructor.Invoke(new object[] { info });
            }
            catch (TargetInvocationException e)
            {
                throw new MexException(ErrorCode.CorruptedFile, $"{type.FullName} cannot be read: {e.InnerException?.Message}", e.InnerException);
            }
        }

        private static string GuidOf(Type type)
        {
            var attribute = type.GetCustomAttribute<SerializationGuidAttribute>(false);
            if (attribute == null || attribute.Guids.Length == 0)
                throw new MexSerializationException($"{type.FullName} has no SerializationGuid");
            return attribute.Guids[0];
        }

        /// <summary>The class with this SerializationGuid; assemblies referenced by the loaded ones are loaded when it is not found.</summary>
        private static Type TypeOf(string guid)
        {
            lock (Types)
            {
                if (!Types.ContainsKey(guid))
                {
                    LoadReferencedAssemblies();
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                        foreach (var type in LoadableTypes(assembly))
                            foreach (var id in type.GetCustomAttribute<SerializationGuidAttribute>(false)?.Guids ?? new string[0])
                                Types[id] = type;
                }
                if (Types.TryGetValue(guid, out var found))
                    return found;
            }
            throw new MexSerializationException($"No class has the SerializationGuid {guid}");
        }

        /// <summary>Follows the references of the loaded assemblies, the framework's left aside.</summary>
        private static void LoadReferencedAssemblies()
        {
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var known = new HashSet<string>(queue.Select(a => a.GetName().Name));
            while (queue.Count > 0)
                foreach (var name in queue.Dequeue().GetReferencedAssemblies())
                    if (!IsFramework(name.Name) && known.Add(name.Name))
                    {
                        try
                        {
                            queue.Enqueue(Assembly.Load(name));
                        }
                        catch (Exception)
                        {
                            // An assembly that cannot load holds none of the classes looked for.
                        }
                    }
        }

        private static bool IsFramework(string name)
        {
            return name == "System" || name == "mscorlib" || name == "netstandard"
                || name.StartsWith("System.") || name.StartsWith("Microsoft.");
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            if (IsFramework(assembly.GetName().Name))
                return new Type[0];
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
