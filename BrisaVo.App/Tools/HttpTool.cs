/*
 * Sends HTTP requests to the web service through one HttpClient that every HttpTool shares, since
 * the Lazy holding it is static. Get, JSON Post and both multipart Upload paths hand the response
 * to ParseResult, which returns the body as text or deserializes it from JSON on status 200 and
 * otherwise logs and throws HttpAppException with a code. SetAuthToken changes the bearer header
 * on that shared client, so it affects every later request. The client awaits use
 * ConfigureAwait(false), so the code after them may continue on a thread-pool thread rather than
 * the caller's context.
 */
using BrisaVo.App.Logs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;



namespace BrisaVo.App.Tools
{
    /// <summary>
    /// Only a code is given, so Code and Message hold the same text.
    /// </summary>
    public class HttpAppException : AppException
    {
        public HttpAppException(string code) : base(code)
        {

        }
    }
    internal class HttpTool : IHttpTool
    {
      private readonly ILogger _logger;
      private readonly object _lock = new object();

        public HttpTool(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The default Lazy constructor creates the client on first use and, in its default mode,
        /// only once even when several threads ask at the same time.
        /// </summary>
        static readonly Lazy<HttpClient> _client = new Lazy<HttpClient>();

        public void SetAuthToken(string token)
        {
            var client = _client.Value;
            var headers = client.DefaultRequestHeaders;
            var current = headers.Authorization?.Parameter;
            // The header is compared first without the lock, so an unchanged token costs no
            // locking; the comparison is repeated inside the lock before the header is replaced.
            if (current != token)
            {
                lock (_lock)
                {
                    current = headers.Authorization?.Parameter;
                    if (current != token)
                    {
                        headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    }
                }
            }

        }

        public async Task<TResult> Get<TResult>(string url)
        {
            var res = await _client.Value.GetAsync(url).ConfigureAwait(false);
            return await ParseResult<TResult>(res);
        }

        public Task<TResult> Post<TResult>(string url, object args)
        {
            return Post<TResult>(url, args, CancellationToken.None);
        }

        public async Task<TResult> Post<TResult>(string url, object args, CancellationToken cancellation )
        {
            // args is serialized by Json.NET and sent as UTF-8 application/json.
            var res = await _client.Value.PostAsync(url, ToJsonContent(args), cancellation).ConfigureAwait(false);
            return await ParseResult<TResult>(res);
        }

        public Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string,string> args)
        {
            return Upload<TResult>(url, filePath, args, CancellationToken.None);
        }

        public Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args)
        {
           return Upload<TResult>(url, fileContent,fileName, args, CancellationToken.None);
        }

        public async Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args, CancellationToken cancellation)
        {
           var client = _client.Value;
           using (var mstream = new MemoryStream(fileContent))
           using (var content = new StreamContent(mstream))
           {
              // The bytes go in a form part named "file" under the given file name, and each args
              // entry becomes its own text field under its key.
              var formData = new MultipartFormDataContent { { content, "file", fileName} };

              foreach (var item in args)
              {
                 formData.Add(new StringContent(item.Value), item.Key);
              }

              // The memory stream and content stay open until the response has been received and
              // parsed, then the using blocks dispose them.
              var res = await client.PostAsync(url, formData, cancellation).ConfigureAwait(false);
              return await ParseResult<TResult>(res);
           }
        }

        public async Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args, CancellationToken cancellation)
        {
            var client = _client.Value;
            var fileName = Path.GetFileName(filePath);
            // The file is opened read-only before any request is made, so a missing file throws
            // here, and the stream is disposed with the StreamContent.
            using (var content = new StreamContent(File.Open(filePath, FileMode.Open, FileAccess.Read)))
            {
                var formData = new MultipartFormDataContent { { content, "file", fileName } };
                foreach (var item in args)
                {
                    formData.Add(new StringContent(item.Value), item.Key);
                    
                }

                var res = await client.PostAsync(url, formData, cancellation).ConfigureAwait(false);
                return await ParseResult<TResult>(res);
            }
        }

        async Task<T> ParseResult<T>(HttpResponseMessage res)
        {
            // Only 200 counts as success; any other status, including other 2xx codes, goes to the
            // error path below.
            if (res.StatusCode == HttpStatusCode.OK)
            {
                var json = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                // For string results the raw body is returned unparsed, so non-JSON text reaches
                // the caller as is.
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)json;
                }
                try
                {
                    // Only JsonReaderException is turned into UNEXPECTED_RESULT; other exception
                    // types from deserializing pass through unchanged.
                    return JsonConvert.DeserializeObject<T>(json);
                }
                catch (JsonReaderException e)
                {
                    _logger.Error(e, "Unexpected result");
                    throw new HttpAppException("UNEXPECTED_RESULT");
                }
            }
            if (res.StatusCode == HttpStatusCode.Unauthorized)
            {
                _logger.Warning("Unauthorized access");
                throw new HttpAppException("UNAUTHORIZED_ACCESS");
            }

            // non 200 result
            string content = null;
            // The body is read only for 400 responses so the server's explanation reaches the log;
            // for other codes only the response's ToString text, with status and headers, is
            // logged.
            if (res.StatusCode == HttpStatusCode.BadRequest)
            {
                if(res.Content != null)
                   content = await res.Content.ReadAsStringAsync();
            }

            _logger.Error("Unexpected result" + res?.ToString() + content);
            // Every status other than 200 and 401 ends here with this same code.
            throw new HttpAppException("UNEXPECTED_RESULT");
        }

        StringContent ToJsonContent(object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj),
               Encoding.UTF8,
               "application/json");
        }
    }
}
