/*
 * Pairs a file name with its bytes for one upload entry.
 */
namespace BrisaVo.App.Tools
{
    /// <summary>
    /// Binary content for uploading.
    /// </summary>
    public class FileContent
    {
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
    }
}
