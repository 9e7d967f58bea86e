/*
 * Declares an HTTP helper with a settable auth token, typed GET and POST, and file uploads from
 * bytes or a file path with string form fields, some taking a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrisaVo.App.Tools
{
    /// <summary>
    /// Explicit values start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum FileContentType
    {
        Calibration = 1,
        Session = 2,
        SessionSelection = 3
    }

    public interface IHttpTool
    {
        void SetAuthToken(string token);
        Task<TResult> Get<TResult>(string url);
        Task<TResult> Post<TResult>(string url, object args);
        Task<TResult> Post<TResult>(string url, object args, CancellationToken cancellation);
        Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args);
        Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args);
        Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args, CancellationToken cancellation);
    }
}
