/*
 * Wraps a file path with a content type; Name is the file name without folder or extension, and
 * Delete removes the file only when it exists, so a missing file is left alone without error.
 */
using System.IO;

namespace BrisaVo.App.Tools
{
   public class MexFile
   {
      public string Path { get; set; }
      public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

      public FileContentType ContentType { get; set; }
      public void Delete()
      {
         if (DoesExist())
         {
            File.Delete(Path);
         }
      }

      bool DoesExist()
      {
         return File.Exists(Path);
      }
   }
}
