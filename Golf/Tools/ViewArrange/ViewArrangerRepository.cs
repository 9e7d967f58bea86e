using System.Collections.Generic;
using System.Linq;
using Golf.ChildViews;
using Golf.Repo.Settings;
using Newtonsoft.Json;

namespace Golf.Tools.ViewArrange
{
    public class ViewArrangerRepository
    {
        private readonly ISettingsStorage _settingsStorage;

        public ViewArrangerRepository(ISettingsStorage settingsStorage)
        {
            _settingsStorage = settingsStorage;
        }

        public string ComposeKey(IList<IChildView> views)
        {
            // The key is each view's Proportion cast to int, joined with underscores in list
            // order, so views with Proportion values 1 and 2 give "1_2"; the same proportions in
            // another order give a different key.
            return string.Join("_", views.Select(x => $"{(int)x.Proportion}"));
        }

        public ChildViewSizeLocationsDbm GetViewCoordinates(string key)
        {
            var val = _settingsStorage.Get(key);
            // A key with no stored value yields null rather than an empty object, so callers must
            // check for null.
            if (val != null)
            {
                return JsonConvert.DeserializeObject<ChildViewSizeLocationsDbm>(val);
            }
            return null;
        }

        public void SaveViewCoordinates(string key, ChildViewSizeLocationsDbm coordinates)
        {
            // Coordinates are stored as a JSON string under the key, replacing any earlier value.
            var value = JsonConvert.SerializeObject(coordinates);
            _settingsStorage.Set(key, value);
        }
    }
}
