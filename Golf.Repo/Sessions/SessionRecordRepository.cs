/*
 * Keeps session records as BSON documents in the "sessionRecords" collection of a BaseRepository
 * over the given storage, and maps them with SessionRecordMapper. Save gives a new record an id,
 * stamps ChangeTime from the environment clock, writes the fields into the stored document and
 * then persists the storage.
 */
namespace Golf.Repo.Sessions
{
  using Model.Configs;
  using Model.Sessions;
  using Core;
  using MongoDB.Bson;
  using Settings;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal class SessionRecordRepository
  {
    public const string TAG = "sessionRecords";
    private readonly SessionRecordMapper  _mapper;
    private readonly IEnv                 _env;
    private readonly BaseRepository       _repo;

    public SessionRecordRepository(
      IStorage            storage,
      SessionRecordMapper recordMapper,
      IEnv                env,
      ISettingsStorage    settingsStorage)
    {
      settingsStorage.Get("UPLOAD_SERVER_URL", "haha");
      _repo     = new BaseRepository(storage, TAG);
      _mapper   = recordMapper;
      _env      = env;
    }

    public SessionRecord Get(string id)
    {
      var bsonDoc = _repo.FindById(id);
      return _mapper.ToDm(bsonDoc);
    }

    public SessionRecord Get(Func<SessionRecord, bool> predicate)
    {
      return Load(predicate).FirstOrDefault();
    }

    /// <summary>
    /// Every stored document is mapped before the predicate runs, so the cost grows with the whole
    /// collection. The cast assumes that each list entry is a BsonDocument.
    /// </summary>
    public IList<SessionRecord> Load(Func<SessionRecord, bool> predicate)
    {
      return _repo
        .GetList()
        .Select(x => _mapper.ToDm((BsonDocument) x))
        .Where(predicate)
        .ToList();
    }

    public void Save(SessionRecord record)
    {
      if (record.Id == null)
      {
        // A new record takes the id of a freshly inserted element. That element's fields are
        // filled by ToPm below.
        record.Id = _repo.InsertElement();
      }

      // Each save replaces ChangeTime, so any value the caller set is lost.
      record.ChangeTime = _env.Time;

      var bsonDoc = _repo.FindById(record.Id);
      _mapper.ToPm(record, bsonDoc);
      _repo.Save();
    }

    public void Delete(string id)
    {
      _repo.DeleteById(id);
      _repo.Save();
    }
  }
}
