/*
 * Key-based settings read and written as string, int or bool, where the defaultValue overloads
 * supply a fallback for reads.
 */
namespace Golf.Repo.Settings
{
    public interface ISettingsStorage
    {
        string Get(string key);
        string Get(string key, string defaultValue);
        int Get(string key, int defaultValue);
        bool Get(string key, bool defaultValue);
        void Set(string key, int value);
        void Set(string key, string value);
        void Set(string key, bool value);

    }
}
