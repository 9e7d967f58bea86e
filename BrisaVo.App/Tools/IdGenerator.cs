/*
 * Makes a random text id from a new Guid.
 */
using System;

namespace BrisaVo.App.Tools
{
   public class IdGenerator
   {
      /// <summary>
      /// The Guid's 16 bytes give 24 Base64 characters; '/' and '+' become '_' and '-', and cutting
      /// to 22 drops the trailing "==" padding.
      /// </summary>
      public static string NextId()
      {
            // >96 bit
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray())
                .Replace("/", "_")
                .Replace("+", "-")
                .Substring(0, 22);
        }
   }
}
