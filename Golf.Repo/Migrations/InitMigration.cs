/*
 * Version 1 migration that sets the students and sessionRecords fields to new empty arrays,
 * replacing any existing values.
 */
namespace Golf.Repo.Migrations
{
  using MongoDB.Bson;
  using BrisaVo.Repo.Migrations;

  public class InitMigration : IMigration
  {
    public int Version => 1;

    public void Migrate(BsonDocument doc)
    {
      doc["students"]       = new BsonArray();
      doc["sessionRecords"] = new BsonArray();
    }
  }
}
