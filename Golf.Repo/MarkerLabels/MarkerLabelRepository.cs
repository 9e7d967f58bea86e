/*
 * Keeps the list of marker labels as one JSON string in settings storage under a single key. Save
 * maps each label to a BSON document through the label mapper, collects them in an array and
 * stores the array's JSON. Get parses that string back the same way.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.Model;
using Golf.Repo.Markers;
using Golf.Repo.Settings;
using BrisaVo.App.Extensions;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Golf.Repo.MarkerLabels
{
    internal class MarkerLabelRepository: IMarkerLabelRepository
    {
        private const string MARKERS_TAG = "DEFAULT_MARKERS";

        private readonly ISettingsStorage _settingsStorage;
        private readonly MarkerLabelMapper _mapper;

        public MarkerLabelRepository(ISettingsStorage settingsStorage, MarkerLabelMapper mapper)
        {
            _settingsStorage = settingsStorage;
            _mapper = mapper;
        }

        public IList<MarkerLabel> Get()
        {
            var result = _settingsStorage.Get(MARKERS_TAG);
            // When the stored setting is empty, an empty list is returned and no parsing is
            // attempted.
            if (result.IsEmpty())
            {
                return new List<MarkerLabel>();
            }

            return parseString(result);
        }

        public void Save(IList<MarkerLabel> markers)
        {
            var result  = toString(markers);
            _settingsStorage.Set(MARKERS_TAG, result);
        }

        private IList<MarkerLabel> parseString(string json)
        {
            // The stored text must hold a JSON array whose items are all documents, since
            // AsBsonDocument throws on any other item.
            var array = BsonSerializer.Deserialize<BsonArray>(json);
            return array.Select(x => _mapper.ToDomainModel(x.AsBsonDocument)).ToList();

        }

        private string toString(IList<MarkerLabel> markers)
        {
            var array = new BsonArray();
            array.AddRange(markers.Select(x => _mapper.ToPm(x)));

            return array.ToJson();
        }
    }
}
