namespace Golf.Repo.Migrations
{
  using BrisaVo.Repo.Migrations;
  using MongoDB.Bson;

  public class Migration20180417SessionChangeDate : IMigration
  {
    /// <summary>
    /// Version encodes a date plus one digit, so it sorts after InitMigration's version 1.
    /// </summary>
    public int Version => 201804170;

    public void Migrate(BsonDocument doc)
    {
      foreach(var record in doc["sessionRecords"].AsBsonArray)
      {
        MigrateRecord(record);
      }
    }

    private void MigrateRecord(BsonValue record)
    {
      // Backfills ChangeTime from the recording end time for records saved before that field
      // existed.
      record["ChangeTime"] = record["EndTimeRecording"];
    }
  }
}
