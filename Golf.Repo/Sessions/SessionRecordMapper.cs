/*
 * Converts session records between BSON documents and the SessionRecord model, passing the nested
 * student to StudentEmMapper. ToDm builds a new record, using a default for each missing key. ToPm
 * writes the record's fields into an existing document and leaves other keys alone. ToPm never
 * writes the id key, so a document's existing id survives round trips.
 */
namespace Golf.Repo.Sessions
{
  using Golf.Model.Sessions;
  using Golf.Repo.Students;
  using MongoDB.Bson;
  using System;

  public class SessionRecordMapper
  {
    private readonly StudentEmMapper _studentMapper;

    public SessionRecordMapper(StudentEmMapper studentMapper)
    {
      _studentMapper = studentMapper;
    }

    /// <summary>
    /// Missing keys fall back to empty strings, DateTime.MinValue, 100000 for the three maxima,
    /// -1.0 for ShiftVideoTime and "Balance Plate" for DeviceTypeName. A key holding a different
    /// BSON type makes its As accessor throw. Because "student" is read with the indexer, a
    /// document without it throws.
    /// </summary>
    public SessionRecord ToDm(BsonDocument doc)
    {
      return new SessionRecord
      {
        Id                    = doc.GetValue("id", "").AsString,
        Name                  = doc.GetValue("Name", "").AsString,
        StartTimeRecording    = doc.GetValue("StartTimeRecording", DateTime.MinValue).ToLocalTime(),
        EndTimeRecording      = doc.GetValue("EndTimeRecording", DateTime.MinValue).ToLocalTime(),
        ChangeTime            = doc.GetValue("ChangeTime", DateTime.MinValue).ToLocalTime(),
        Comment               = doc.GetValue("Comment", "").AsString,
        FramesCount           = doc.GetValue("FramesCount", 0).AsInt32,
        Student               = _studentMapper.ToDm(doc["student"].AsBsonDocument),
        Club                  = doc.GetValue("Club", "").AsString,
        BothMax               = doc.GetValue("BothMax", 100000).AsInt32,
        LeadMax               = doc.GetValue("LeadMax", 100000).AsInt32,
        PowerMax              = doc.GetValue("PowerMax", 100000).AsInt32,
        ShiftVideoTime        = doc.GetValue("ShiftVideoTime", -1.0).AsDouble,
        DeviceTypeName        = doc.GetValue("DeviceTypeName", "Balance Plate").AsString,
        UseCalibrationForPutter     = doc.GetValue("UseCalibrationForPutter", 0).AsInt32,
        UserShiftVideoTime    = doc.GetValue("UserShiftVideoTime", 0).AsInt32
      };
    }

    public void ToPm(SessionRecord record, BsonDocument doc)
    {
      doc["Name"]                 = record.Name;
      // Dates are stored as BSON datetimes, which hold UTC milliseconds. ToDm converts them back
      // with ToLocalTime, and any precision below one millisecond is lost.
      doc["StartTimeRecording"]   = record.StartTimeRecording;
      doc["EndTimeRecording"]     = record.EndTimeRecording;
      doc["ChangeTime"]           = record.ChangeTime;
      // A null Comment is stored as an empty string, which ToDm reads back unchanged.
      doc["Comment"]              = record.Comment ?? "";
      doc["FramesCount"]          = record.FramesCount;
      // Stored as a nested document under the same "student" key that ToDm reads.
      doc["student"]              = _studentMapper.ToPm(record.Student);
      // Club, unset without a device file name, is stored as an empty string like Comment.
      doc["Club"]                 = record.Club ?? "";
      doc["BothMax"]              = record.BothMax;
      doc["LeadMax"]              = record.LeadMax;
      doc["PowerMax"]             = record.PowerMax;
      doc["ShiftVideoTime"]       = record.ShiftVideoTime;
      doc["DeviceTypeName"]       = record.DeviceTypeName;
      doc["UseCalibrationForPutter"]    = record.UseCalibrationForPutter;
      doc["UserShiftVideoTime"]   = record.UserShiftVideoTime;
    }
  }
}
