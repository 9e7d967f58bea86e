/*
 * Pairs a session record with its student so both reach the metadata file.
 */
using Golf.Model;
using Golf.Model.Sessions;

namespace Golf.Upload.Metadata
{
	internal class UploadSessionMetadata
	{
		public SessionRecord Session { get; set; }

		public Student Student { get; set; }
	}
}
