/*
 * Returns location strings: one for a given student and session pair, and the rest taking no
 * arguments.
 */
namespace Golf.Model.Io
{
   public interface IFolder
   {
      string GetSessionFolder(string studentId, string sessionId);
      string GetFileLogPath();
      string GetStats();
      string GetDevices();
      string GetApp();
      string GetUpload();
   }
} 
