/*
 * Brings a BSON database document up to date. It reads the stored version through DbInfo and makes
 * sure a sessionComponents array exists. It then runs each listed migration whose version is above
 * the stored one, in ascending order. After each migration it passes that migration's version to
 * DbInfo.Update.
 */
namespace Golf.Repo.Migrations
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using BrisaVo.Repo.Migrations;
  using MongoDB.Bson;

  public class DbMigrator
  {
    public void Migrate(BsonDocument doc)
    {
      var dbInfo = DbInfo.Create(doc);
      Check(doc);

      foreach(var migration in GetMigrations(dbInfo.Version))
      {
        migration.Migrate(doc);
        new DbInfo(migration.Version)
          .Update(doc);
      }
    }

    private IList<IMigration> GetMigrations(int dbVersion)
    {
      // Only migrations with a version above dbVersion are returned. For example, a document at
      // version 1 gets only the 201804170 migration, and one at 0 gets both, with 1 first.
      return new IMigration []
      {
        new InitMigration(),
        new Migration20180417SessionChangeDate()
      }
      .Where(x => x.Version > dbVersion)
      .OrderBy(x => x.Version)
      .ToList();
    }

    private void Check(BsonDocument doc)
    {
      if (!doc.Contains("sessionComponents"))
      {
        doc["sessionComponents"] = new BsonArray();
      }
    }
  }
}
