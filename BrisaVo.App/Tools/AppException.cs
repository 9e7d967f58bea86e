/*
 * Application exception that carries a code string next to its message; GetMessage joins code,
 * message and any inner exception into one line.
 */
using System;

namespace BrisaVo.App.Tools
{
   public class AppException : Exception
   {
      public string Code { get; }

      public AppException(string code):base(code)
      {
         Code = code;
      }
      public AppException(string code, string message) : base(message)
      {
         Code = code;
      }

      /// <summary>
      /// The message also serves as the code here.
      /// </summary>
      public AppException(string message, Exception ex) : base(message, ex)
      {
         Code = message;
      }

      public string  GetMessage()
      {
         // Trim drops the joining space when Code is empty.
         var msg = (Code + ' ' + base.Message).Trim();
         return InnerException != null
            ? $"{msg} {InnerException}"
            : msg;
      }
   }
}
