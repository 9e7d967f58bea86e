/*
 * Stand-in for the upload server that the client's background upload talks to (Golf.Upload).
 * It is no sign-in or licence service: api/Auth/Authenticate hands every caller the token of its
 * store, made at the store's first start and kept in <store>/token, so it stays the same when the
 * server is started again on that store. api/UploadSession/Upload takes the multipart parts file,
 * sessionId and fileSize from a caller with that token, stores the file as
 * <store>/<sessionId>/<file name>, joins the numbered chunks name.000, name.001, ... present from
 * .000 on into name, and answers with the size it received.
 * Start: dotnet UploadServer.dll --urls http://127.0.0.1:5080 --store /path/to/store
 * (defaults: http://127.0.0.1:5080 and the folder upload-store in the working directory).
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Golf.Server.Entities.Authentication;
using Golf.Server.Entities.UploadSession;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;

namespace UploadServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Builds the server from the command line (--urls, --store); Run or StartAsync starts it.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
            // Chunks are 100 MiB and files under 150 MiB come whole, above both default body limits.
            builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = null);
            builder.Services.Configure<FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            var store = Path.GetFullPath(builder.Configuration["store"] ?? "upload-store");
            // One token a store, kept in its file: a client signed in before a restart goes on uploading.
            var tokenFile = Path.Combine(store, "token");
            Directory.CreateDirectory(store);
            if (!File.Exists(tokenFile))
                File.WriteAllText(tokenFile, Guid.NewGuid().ToString("N"));
            var token = File.ReadAllText(tokenFile);

            app.MapGet("api/version", () => typeof(Program).Assembly.GetName().Version.ToString());
            app.MapPost("api/Auth/Authenticate", (AuthenticateArgs args) => AuthenticateResult.Create(token));
            app.MapPost("api/UploadSession/Upload", async (HttpRequest request) =>
            {
                if (request.Headers.Authorization != "Bearer " + token)
                    return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                var file = form.Files["file"];
                string sessionId = form["sessionId"];
                if (file == null || string.IsNullOrEmpty(sessionId))
                    return Results.BadRequest("file and sessionId are needed");

                var folder = Path.Combine(store, sessionId);
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, Path.GetFileName(file.FileName));
                using (var stream = File.Create(path))
                    await file.CopyToAsync(stream);
                await JoinChunks(path);
                return Results.Ok(new UploadFileResult { Ok = true, FileSize = file.Length });
            });
            return app;
        }

        /// <summary>
        /// When path is a chunk (name.NNN), writes name anew from name.000 and the chunks that
        /// follow it without a gap, so the whole file stands once every chunk has come, in any order.
        /// </summary>
        private static async Task JoinChunks(string path)
        {
            var extension = Path.GetExtension(path);
            var whole = Path.ChangeExtension(path, null);
            if (extension.Length != 4 || !extension.Skip(1).All(char.IsAsciiDigit) || !File.Exists(whole + ".000"))
                return;
            using var target = File.Create(whole);
            for (var no = 0; File.Exists($"{whole}.{no:D3}"); no++)
            {
                using var chunk = File.OpenRead($"{whole}.{no:D3}");
                await chunk.CopyToAsync(target);
            }
        }
    }
}
