/*
 * Returns the named array of a BSON document, adding an empty array under that name first when the
 * key is absent.
 */
namespace Golf.Repo.Extensions
{
  using MongoDB.Bson;

  internal static class BsonDocumentExtension
  {
    public static BsonArray GetArray(this BsonDocument doc, string name)
    {
      if (!doc.Contains(name))
      {
        doc[name] = new BsonArray();
      }
      return doc[name].AsBsonArray;
    }
  }
}
