// Stands in for the board maker's SDK: the serialization protocol. A serializable class writes its
// values by name in GetObjectData(info), carries [SerializationGuid], and is rebuilt through its
// (protected) constructor taking an MxSerializationInfo with the same values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.SDK.Serialization
{
    public interface IMxSerializable
    {
        void GetObjectData(MxSerializationInfo info);
    }

    /// <summary>The ids a class is known by in files: the first is written, all are read.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializationGuidAttribute : Attribute
    {
        public SerializationGuidAttribute(params string[] guids)
        {
            Guids = guids;
        }

        public string[] Guids { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SerializationVersionAttribute : Attribute
    {
        public SerializationVersionAttribute(int version)
        {
            Version = version;
        }

        public int Version { get; }
    }

    /// <summary>The named values of one object, in the order they were added.</summary>
    public class MxSerializationInfo
    {
        private const string APPLICATION_VERSION = "applicationVersion";

        internal readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();

        public void AddValue(string name, object value)
        {
            Values.RemoveAll(v => v.Key == name);
            Values.Add(new KeyValuePair<string, object>(name, value));
        }

        public bool ContainsName(string name) => Values.Any(v => v.Key == name);

        /// <summary>The value stored under the name; throws when there is none.</summary>
        public object GetValue(string name)
        {
            foreach (var value in Values)
                if (value.Key == name)
                    return value.Value;
            throw new MexSerializationException($"No value named '{name}'");
        }

        /// <summary>The value converted to T, or the default when the name is missing.</summary>
        public T Get<T>(string name, T defaultValue)
        {
            return ContainsName(name) ? Convert<T>(name) : defaultValue;
        }

        public bool GetBoolean(string name) => Convert<bool>(name);

        public int GetInt32(string name) => Convert<int>(name);

        public double GetDouble(string name) => Convert<double>(name);

        public DateTime GetDateTime(string name) => Convert<DateTime>(name);

        public void WriteApplicationVersion() => AddValue(APPLICATION_VERSION, SdkConfig.Version);

        public string GetApplicationVersion() => Get(APPLICATION_VERSION, "");

        private T Convert<T>(string name)
        {
            var value = GetValue(name);
            if (value is T typed)
                return typed;
            if (value == null && default(T) == null)
                return default;
            try
            {
                return (T) System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw new MexSerializationException($"Value '{name}' is {value?.GetType().Name ?? "null"}, not {typeof(T).Name}");
            }
        }
    }
}
