using Golf.Model.Tools;
using Golf.Repo.Settings;

namespace Golf.Bl.Tools
{
    /// <summary>
    /// Tells the id of the installed licence, kept in the settings under LICENCE_ID, for the upload
    /// server's sign-in; with no licence installed the id is empty. It makes no key.
    /// </summary>
    public class LicenceInfo : ILicenceInfo
    {
        private const string ID_TAG = "LICENCE_ID";

        private readonly ISettingsStorage _storage;

        public LicenceInfo(ISettingsStorage storage)
        {
            _storage = storage;
        }

        public string GetId()
        {
            return _storage.Get(ID_TAG, "");
        }
    }
}
