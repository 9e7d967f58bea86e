/*
 * Rebuilds the shared upload folder for one session. It empties the folder, copies the session's
 * data files through SmartFileCopier, then writes the metadata file. It returns the folder path
 * for the transferer, which sends every top-level file left there.
 */
using System.IO;
using Golf.Model.Io;
using Golf.Model.Sessions;
using Golf.Repo.Sessions;
using Golf.Upload.Metadata;

namespace Golf.Upload
{
	internal class UploadFolderPreparer
	{
		private readonly IFolder _folder;
		private readonly ISessionRepository _sessionRepository;
		private readonly UploadMetadataExtractor _metadataExtractor;
		private readonly MetadataRepository _metadataRepository;
		private readonly SmartFileCopier _fileCopier;

		public UploadFolderPreparer(
			IFolder folder, 
			ISessionRepository sessionRepository,
			UploadMetadataExtractor metadataExtractor,
			MetadataRepository metadataRepository,
			SmartFileCopier fileCopier)
		{
			_folder = folder;
			_sessionRepository = sessionRepository;
			_metadataExtractor = metadataExtractor;
			_metadataRepository = metadataRepository;
			_fileCopier = fileCopier;
		}

		public string Prepare(string sessionId)
		{
			var folder = _folder.GetUpload();

			// Order matters: cleaning first drops the previous session's files. Metadata is
			// written last, so a data file named sessionMetaData.json would be replaced.
			CleanFolder(folder);
			CopyDataFiles(sessionId, folder);
			CopyMetadataFiles(sessionId, folder);

			return folder;
		}

		private void CopyMetadataFiles(string sessionId, string folder)
		{
			var metadata = _metadataExtractor.Extract(sessionId);

			_metadataRepository.Save(metadata, folder);
		}

		private void CopyDataFiles(string sessionId, string uploadFolder)
		{
			var sessionRecord = _sessionRepository.GetRecord(sessionId);

			// Only top-level files of the session folder are copied, and large ones may arrive
			// split into numbered parts.
			var files = Directory.GetFiles(_folder.GetSessionFolder(sessionRecord.Student.Id, sessionRecord.Id));

			foreach (var sourceFile in files)
			{
				_fileCopier.Copy(sourceFile, uploadFolder);
			}
		}

		private static void CleanFolder(string folder)
		{
			// Directory.Delete throws DirectoryNotFoundException when the folder does not exist.
			Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
		}
	}
}
