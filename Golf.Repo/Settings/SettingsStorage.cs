/*
 * Keeps settings as string values in the root document of file-backed storage. The typed getters
 * read the string and parse it, falling back to the default when the key is missing or the text
 * does not parse. The setters store the text form and save the storage straight away.
 */
using Golf.Repo.Core;
using MongoDB.Bson;

namespace Golf.Repo.Settings
{
    internal class SettingsStorage : ISettingsStorage
    {
        private readonly Storage _storage;

        public SettingsStorage(string fileName)
        {
            _storage = new Storage(null, fileName);
        }

        public string Get(string key)
        {
            return GetImpl(key);
        }

        public string Get(string key, string defaultValue)
        {
            // Only a missing key yields the default. Because SetImpl stores null as empty text, a
            // key set to null reads back as "" rather than the default.
            return GetImpl(key) ?? defaultValue;
        }

        public int Get(string key, int defaultValue)
        {
            var stored = GetImpl(key);
            if (stored == null || !int.TryParse(stored, out var result))
                return defaultValue;

            return result;
        }

        public bool Get(string key, bool defaultValue)
        {
            var stored = GetImpl(key);
            if (stored == null || !bool.TryParse(stored, out var result))
                return defaultValue;

            return result;
        }

        public void Set(string key, int value)
        {
            SetImpl(key, value.ToString());
        }

        public void Set(string key, string value)
        {
            SetImpl(key, value);
        }

        public void Set(string key, bool value)
        {
            // bool.ToString gives "True" or "False", which bool.TryParse accepts on read.
            SetImpl(key, value.ToString());
        }

        private string GetImpl(string key)
        {
            var doc = _storage.GetRoot();
            if (!doc.Contains(key))
                return null;

            // AsString throws if the value under the key is not a string.
            return doc[key].AsString;
        }

        private void SetImpl(string key, string value)
        {
            var doc = _storage.GetRoot();
            doc[key] = value ?? "";
            _storage.Save();
        }
    }
}
