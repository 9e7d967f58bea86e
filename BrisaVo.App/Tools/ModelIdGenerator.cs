/*
 * Returns 1, 2, 3 and so on from one counter shared by every T; the type argument does not change
 * the result.
 */
namespace BrisaVo.App.Tools
{
   public static class ModelIdGenerator
   {
      private static int _lastId = 0;
      public static int Generate<T>()
      {
         return ++_lastId;
      }
   }
}
