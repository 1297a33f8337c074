// Stands in for the card management service (MS) and the QR card-data service (Dalradex) that the
// smart-card SDK (OBMETRO.SmartcardSDK) calls: one ASP.NET Core program serving MS on
// http://localhost:5100 (the SDK's "local" environment) and Dalradex on port 8080 of
// dev-api.cardservice.example (a hosts entry points it at 127.0.0.1), answering from the data files
// in data/.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CardServer
{
    public static class CardServerHost
    {
        public const string MsUrl = "http://localhost:5100";
        public const string DalradexUrl = "http://127.0.0.1:8080";

        private static readonly object dataLock = new object();
        private static ServerData data;

        /// <summary>
        /// The data files and run-time state, loaded once per process and kept across restarts of
        /// the web host.
        /// </summary>
        public static ServerData Data
        {
            get
            {
                lock (dataLock)
                    return data ??= ServerData.Load(Path.Combine(AppContext.BaseDirectory, "data"));
            }
        }

        public static void Main(string[] args)
        {
            // Run from the command line, registered instances are kept in a file so that apps stay
            // registered when the server restarts.
            lock (dataLock)
                data ??= ServerData.Load(Path.Combine(AppContext.BaseDirectory, "data"),
                    Path.Combine(Path.GetTempPath(), "CardServer", "instances.json"));
            var app = Build(args, true);
            Console.WriteLine($"CardServer: MS on {MsUrl}, Dalradex on {DalradexUrl} (dev-api.cardservice.example:8080)");
            app.Run();
        }

        /// <summary>
        /// Starts MS and Dalradex on their ports in this process and returns the running app (stop
        /// it with StopAsync).
        /// </summary>
        public static async Task<WebApplication> StartAsync()
        {
            var app = Build(new string[0], false);
            await app.StartAsync();
            return app;
        }

        private static WebApplication Build(string[] args, bool log)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            if (log)
            {
                builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
            }
            builder.WebHost.UseUrls(MsUrl, DalradexUrl);
            var app = builder.Build();

            var ms = app.MapGroup("").RequireHost("*:" + new Uri(MsUrl).Port);
            var dalradex = app.MapGroup("").RequireHost("*:" + new Uri(DalradexUrl).Port);
            // One line per file of routes.
            ManagementRoutes.Map(ms);
            CardSync.Map(ms);
            DalradexRoutes.Map(dalradex);
            return app;
        }

        #region Helpers for the route files

        /// <summary>A JSON answer with PascalCase names, as the SDK reads them.</summary>
        public static IResult Json(object value, int statusCode = 200)
        {
            return Results.Text(JsonConvert.SerializeObject(value), "application/json", null, statusCode);
        }

        /// <summary>The request body as JSON (an empty object for an empty or null body).</summary>
        public static async Task<JObject> ReadBody(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                var text = await reader.ReadToEndAsync();
                var token = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                return token as JObject ?? new JObject();
            }
        }

        /// <summary>
        /// The credential of the Authorization header, whatever scheme name the client uses.
        /// </summary>
        public static string Credential(HttpRequest request)
        {
            string header = request.Headers.Authorization;
            if (string.IsNullOrWhiteSpace(header))
                return null;
            var space = header.IndexOf(' ');
            return space < 0 ? header.Trim() : header.Substring(space + 1).Trim();
        }

        /// <summary>The registered app instance the request is made by, or null.</summary>
        public static AppInstance Instance(HttpRequest request)
        {
            var credential = Credential(request);
            return credential != null && Data.Instances.TryGetValue(credential, out var instance) ? instance : null;
        }

        /// <summary>True when the request carries one of the server's API keys.</summary>
        public static bool HasApiKey(HttpRequest request)
        {
            var credential = Credential(request);
            return credential != null && Data.ApiKeys.Contains(credential);
        }

        #endregion
    }
}
