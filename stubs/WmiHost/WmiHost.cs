/*
 * Stand-in for the Windows Management Instrumentation host (WMI), which answers on Windows only.
 * Off Windows the tests put this assembly in System.Management's place; it holds only the members
 * that Golf.Upload's MachineInfo calls. The instances it knows are the lines of the plain text file
 * that the environment variable WMI_STANDIN_FILE names, one instance a line: the class name, a space,
 * then Property=value pairs separated by ';', for example
 *   Win32_Processor Architecture=9;Caption=Intel64 Family 6;Family=198;ProcessorId=BFEBFBFF000906EA
 * "SELECT * FROM <class>" answers that class's instances in the file's order; with no file, none.
 * A property that the instance lacks throws ManagementException, as WMI does.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, string> _properties;

        internal ManagementBaseObject(Dictionary<string, string> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName] =>
            _properties.TryGetValue(propertyName, out var value) ? value : throw new ManagementException("Not found");
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, string> properties) : base(properties)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(_objects.GetEnumerator());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator _inner;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator inner)
            {
                _inner = inner;
            }

            public ManagementBaseObject Current => _inner.Current;

            object IEnumerator.Current => Current;

            public bool MoveNext() => _inner.MoveNext();

            public void Reset() => throw new NotSupportedException();

            public void Dispose() => _inner.Dispose();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string _className;

        public ManagementObjectSearcher(string queryString)
        {
            _className = queryString.Split(' ').Last();
        }

        public ManagementObjectSearcher(string scope, string queryString) : this(queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            var file = Environment.GetEnvironmentVariable("WMI_STANDIN_FILE");
            var lines = string.IsNullOrEmpty(file) ? new string[0] : File.ReadAllLines(file);
            return new ManagementObjectCollection(lines
                .Select(line => line.Split(' ', 2))
                .Where(parts => parts[0] == _className)
                .Select(parts => new ManagementObject(parts[1].Split(';')
                    .Select(pair => pair.Split('=', 2))
                    .ToDictionary(pair => pair[0], pair => pair[1])))
                .ToList());
        }
    }
}
