/*
 * Codes carried by AppException for upload failures; UploadHttpTool raises UPLOAD_FILE on a size
 * mismatch.
 */
namespace Golf.Upload.Tools
{
	public class UploadErrorCode
	{
		public const string UNAUTHORIZED = "UNAUTHORIZED";
		public const string UNEXPECTED_RESULT = "UNEXPECTED_RESULT";
		public const string UPLOAD_FILE = "UPLOAD_FILE";
	}
}
