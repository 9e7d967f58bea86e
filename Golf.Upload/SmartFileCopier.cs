/*
 * Copies one file into a folder and splits large files into numbered parts. After every few
 * megabytes written to a part, it sleeps briefly.
 */
using System.IO;
using System.Threading;

namespace Golf.Upload
{
	internal class SmartFileCopier
	{
		private const int BUFFER_SIZE = 65536;
		private const int FILE_LIMIT = 104857600;
		/// <summary>
		/// FILE_LIMIT is 100 MiB, so files of 150 MiB (157286400 bytes) or more are split.
		/// </summary>
		private const int MIN_SIZE_TO_SPLIT = FILE_LIMIT * 3/2;
		/// <summary>
		/// 6553600 bytes is 100 reads of the 64 KiB buffer; after that much is written to one part,
		/// the copy sleeps 200 ms and the count restarts.
		/// </summary>
		private const int BYTES_FOR_DELAY = 6553600;
		private const int DELAY_TIME = 200;

		public void Copy(string sourceFilePath, string destFolder)
		{
			var buffer = new byte[BUFFER_SIZE];

			using (var source = File.OpenRead(sourceFilePath))
			{
				// A 250 MiB source becomes name.000 and name.001 (100 MiB each) plus name.002 (50
				// MiB); a 120 MiB source keeps its own name.
				var isSingleFile = source.Length < MIN_SIZE_TO_SPLIT;
				var fileNo = 0;

				// An empty source creates no file at all.
				while (source.Position < source.Length)
				{
					using (Stream dest = File.Create(GetFilePath(sourceFilePath, destFolder, isSingleFile, fileNo)))
					{
						var limit = isSingleFile ? int.MaxValue : FILE_LIMIT;
						var destPosition = 0;

						while (limit > 0)
						{
							var bytesRead = source.Read(buffer, 0, BUFFER_SIZE);

							if (bytesRead == 0)
								break;

							dest.Write(buffer, 0, bytesRead);
							limit -= bytesRead;
							destPosition += bytesRead;

							if (destPosition >= BYTES_FOR_DELAY)
							{
								Thread.Sleep(DELAY_TIME);
								destPosition = 0;
							}
						}
					}

					fileNo++;
				}
			}
		}

		private static string GetFilePath(string sourceFilePath, string destFolder, bool isSingleFile, int fileNo)
		{
			var fileName = Path.GetFileName(sourceFilePath);

			if (fileName == null)
				throw new System.InvalidOperationException($"Path '{sourceFilePath}' doesn't have file name.");

			if (!isSingleFile)
				fileName += $".{fileNo:D3}";

			return Path.Combine(destFolder, fileName);
		}
	}
}
