/*
 * Reads the last lines of a file. It scans backward in 1024-byte blocks and collects bytes until
 * it passes the requested number of newlines, then decodes them as UTF-8. A null path returns an
 * empty string. On any other failure, the error text is appended after whatever bytes were already
 * collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Precision.Common;

namespace Posh.Notifications.Utilities;

internal static class ReverseFileReader
{
   public static async Task<string> ReadTextAsync(string path, int lineCount)
   {
      var content = new StringBuilder();
      var bytes = new List<byte>();
      try
      {
         if (path is null)
         {
            return string.Empty;
         }

         var buffer = new byte[1024];

         int newlinesCount = 0;
         await using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
         long position = stream.Length;
         // Each pass reads the block just before position. For example, a 2500-byte file is read
         // as 1024 bytes at 1476, then 1024 at 452, then 452 at 0.
         while (position > 0 && newlinesCount <= lineCount)
         {
            int bytesToRead = (int)Math.Min(buffer.Length, position);

            stream.Seek(position - bytesToRead, SeekOrigin.Begin);
            int read = await stream.ReadAsync(buffer, 0, bytesToRead);
            position -= bytesToRead;

            for (int i = read - 1; i >= 0; i--)
            {
               if (buffer[i] == '\n')
               {
                  // The scan stops at newline lineCount+1 from the end.
                  // For example, lineCount 2 on "a\nb\nc\n" gives "b\nc\n".
                  if (++newlinesCount > lineCount)
                  {
                     break;
                  }
               }

               // Inserting at the front keeps the bytes in file order while the loop walks
               // backward.
               bytes.Insert(0, buffer[i]);
            }
         }
      }
      catch (Exception exception)
      {
         content.Append($"Failed to read text from {path}");
         content.Append(exception.GetErrorMessages());
      }

      // The log is UTF-8, so the bytes are decoded together once the scan is done.
      return content.Insert(0, Encoding.UTF8.GetString(bytes.ToArray())).ToString();
   }
}
