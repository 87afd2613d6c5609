// Stand-in for the estimates app's backend: every route ValroNix.API.Client calls ("api/{Name}"), on 127.0.0.1, state in memory.
// Run alone: dotnet run --project stubs/EstimatesApiServer -- --urls http://127.0.0.1:5090
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EstimatesApiServer
{
    public static class Program
    {
        static readonly JsonSerializerSettings Output = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public static void Main(string[] args) => Build(args, false).Run();

        /// <summary>Starts the server in this process on url ("http://127.0.0.1:0" takes a free port); the bound address is in Urls.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url }, true);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>The data of the server started last in this process, for a test to read what it mailed.</summary>
        public static Store Store { get; private set; }

        static WebApplication Build(string[] args, bool quiet)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5090");
            if (quiet)
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var store = Store = new Store(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "EstimatesSeed.json"));
            var routes = store.Routes();

            // Photos, signatures and PDFs, read by address without credentials.
            app.MapGet("/files/{id:int}", (int id) =>
            {
                byte[] bytes;
                lock (store.Lock)
                    bytes = id >= 1 && id <= store.Files.Count ? store.Files[id - 1] : null;
                if (bytes == null)
                    return Results.NotFound();
                var pdf = bytes.Length > 4 && Encoding.ASCII.GetString(bytes, 0, 4) == "%PDF";
                return Results.Bytes(bytes, pdf ? "application/pdf" : bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? "image/jpeg" : "image/png");
            });

            // The parts catalogue the app asks for a panel's replacement parts (VALRONIX_EXTERNAL_PARTS_API_URL).
            app.MapPost("/parts", async (HttpContext ctx) =>
            {
                using var reader = new StreamReader(ctx.Request.Body);
                var ask = JsonConvert.DeserializeObject<ValroNix.Models.ExternalPartsRequestModel>(await reader.ReadToEndAsync());
                lock (store.Lock)
                    return Json(store.CatalogueParts(ask));
            });

            app.Map("/api/{name}", async (HttpContext ctx, string name) =>
            {
                var key = $"{ctx.Request.Method} {name}";
                if (!routes.TryGetValue(key, out var route))
                    return Json(new { Message = $"No route {key}." }, routes.Keys.Any(k => k.EndsWith(" " + name)) ? 405 : 404);
                using var reader = new StreamReader(ctx.Request.Body);
                var call = new Call { Request = ctx.Request, Body = Call.Parse(await reader.ReadToEndAsync()) };
                lock (store.Lock)
                {
                    call.Me = store.SignIn(ctx.Request.Headers.Authorization);
                    if (call.Me == null && !Store.Anonymous.Contains(key))
                        return Json(new { Message = "Authorization has been denied for this request." }, 401);
                    try
                    {
                        return Json(route(call));
                    }
                    catch (ApiError error)
                    {
                        return Json(new { error.Message }, error.Status);
                    }
                    catch (JsonException error)
                    {
                        return Json(new { Message = "The request body is not valid: " + error.Message }, 400);
                    }
                }
            });
            return app;
        }

        static IResult Json(object value, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(value, Output), "application/json", Encoding.UTF8, status);
    }
}
