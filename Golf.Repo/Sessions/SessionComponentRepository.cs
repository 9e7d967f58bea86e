/*
 * Stores each session's marker list as a document keyed by session id in the "sessionComponents"
 * collection, through a BaseRepository. Get and Save both look the document up with GetOrCreate,
 * and Save and Delete then write the storage. SessionComponents is built either from a session,
 * taking its markers and id, or from a marker list alone.
 */
using System.Collections.Generic;
using Golf.Model;
using Golf.Repo.Core;

namespace Golf.Repo.Sessions
{
    internal class SessionComponentRepository
    {
        public const string TAG = "sessionComponents";

        private readonly SessionComponentMapper _mapper;

        private readonly BaseRepository _repo;

        public SessionComponentRepository(IStorage storage, SessionComponentMapper componentMapper)
        {
            _repo = new BaseRepository(storage, TAG);
            _mapper = componentMapper;
        }

        public SessionComponents Get(string id)
        {
            var doc = _repo.GetOrCreate(id);
            return _mapper.ToDm(doc);
        }

        public void Save(SessionComponents components)
        {
            var doc = _repo.GetOrCreate(components.Id);
            _mapper.ToPm(components, doc);

            _repo.Save();
        }

        public void Delete(string id)
        {
            _repo.DeleteById(id);
            _repo.Save();
        }
    }

    internal class SessionComponents
    {
        public SessionComponents(Golf.Model.Sessions.ISession session)
        {
            Markers = session.Markers;
            Id = session.Id;
        }

        /// <summary>
        /// This constructor leaves Id null. The component mapper's ToDm uses it, so an object
        /// returned by Get carries no Id until one is set.
        /// </summary>
        public SessionComponents(IList<Marker> markers)
        {
            Markers = markers;
        }

        public IList<Marker> Markers { get; set; }

        public string Id { get; set; }
    }
}
