// Replacement for the game's config, content and event servers (they can't be had here). It serves
// the files of a root folder by URL path, whatever the host name, so that a client whose http_proxy
// points here reaches it under the code's own hosts; each POSTed body is appended as a line to
// events.jsonl in the root and answered 200.
//
//   dotnet run --project stubs/ContentServer -- ROOT [http://127.0.0.1:8080]
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ContentServer
{
    public static class Server
    {
        private static readonly object EventsLock = new object();

        public static async Task Main(string[] args)
        {
            var app = Start(Path.GetFullPath(args[0]), args.Length > 1 ? args[1] : "http://127.0.0.1:8080");
            Console.WriteLine("Content server: serving " + args[0] + " on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }

        public static WebApplication Start(string root, string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            app.Run(context => Answer(root, context));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        private static async Task Answer(string root, HttpContext context)
        {
            if (HttpMethods.IsPost(context.Request.Method))
            {
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                lock (EventsLock)
                {
                    File.AppendAllText(Path.Combine(root, "events.jsonl"), body.Replace("\n", " ") + "\n");
                }
                context.Response.StatusCode = 200;
                return;
            }

            var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Path.Value ?? "/").TrimStart('/')));
            if (!path.StartsWith(Path.GetFullPath(root), StringComparison.Ordinal) || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            await context.Response.SendFileAsync(path);
        }
    }
}
