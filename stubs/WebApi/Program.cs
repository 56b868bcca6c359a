// Stands in for the back-end Web API the app signs in to, syncs master data from and posts works and
// cases to (AppConfig.WebAPIUrl): an ASP.NET Core minimal API on loopback serving the routes the app
// calls, in the app's JSON shapes, from the in-memory Store.
//   dotnet run --project stubs/WebApi -- --urls http://127.0.0.1:5080 [--seed PATH] [--pathbase /fms-webapi]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace DralaTec.WebApi
{
    public class Program
    {
        // Routes that answer without a session and ignore any Authorization header (Extend checks the
        // key it is given itself).
        static readonly string[] AnonymousPaths =
        {
            "/api/Session/IsUpdateRequired", "/api/Session/DownloadUrl", "/api/Session/LogOn", "/api/Session/Extend", "/api/Exception"
        };
        static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        const string SessionItem = "Session";

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            string seedPath = builder.Configuration["seed"];
            if (string.IsNullOrEmpty(seedPath)) seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
            var store = Store.Load(seedPath);

            var app = builder.Build();
            string pathBase = app.Configuration["pathbase"];
            if (!string.IsNullOrEmpty(pathBase)) app.UsePathBase(pathBase);
            app.Use(async (context, next) =>
            {
                // Every failure answers in JSON with a Message, which is what the app reads.
                try
                {
                    await next();
                }
                catch (StoreException e)
                {
                    await WriteMessage(context, e.StatusCode, e.Message);
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
                {
                    await WriteMessage(context, 400, "Bad request: " + e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    await WriteMessage(context, 500, e.Message);
                }
            });
            app.Use(async (context, next) =>
            {
                if (!AnonymousPaths.Any(p => context.Request.Path.Equals(p, StringComparison.OrdinalIgnoreCase)))
                {
                    var session = store.Authenticate(context.Request.Headers.Authorization.ToString());
                    if (session == null)
                    {
                        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                    context.Items[SessionItem] = session;
                }
                await next();
            });
            app.UseRouting();

            // Sessions and releases
            app.MapGet("/api/Session/IsUpdateRequired", (string platform, string versionNumber) => Json(store.IsUpdateRequired(platform, versionNumber)));
            app.MapGet("/api/Session/DownloadUrl", (HttpContext context, string platform) =>
                Json(store.DownloadUrl(platform, $"{context.Request.Scheme}://{context.Request.Host}{context.Request.PathBase}")));
            app.MapPost("/api/Session/LogOn", async (HttpContext context) =>
            {
                var body = await ReadObject(context);
                return Json(store.LogOn(Store.Str(body, "Username"), Store.Str(body, "Password")));
            });
            app.MapGet("/api/Session/Extend", (HttpContext context, string sessionKey) =>
                store.Extend(sessionKey, context.Request.Headers.Authorization.ToString()) ? Json(true) : Results.Unauthorized());

            // Master data
            app.MapPost("/api/MasterData/SyncDateTime", async (HttpContext context) =>
            {
                var names = (await ReadBody(context))?.AsArray().Select(n => n?.GetValue<string>()) ?? Enumerable.Empty<string>();
                return Json(store.SyncDateTime(names.ToList()));
            });
            app.MapGet("/api/MasterData/{name}", (string name, string timestamp) => Json(store.MasterData(name, timestamp)));

            // Users
            app.MapGet("/api/User/{id:guid}", (Guid id) => Json(store.GetUser(id, false)));
            app.MapGet("/api/VendorUser/{id:guid}", (Guid id) => Json(store.GetUser(id, true)));
            app.MapGet("/api/User", (string roleCodes) => Json(new JsonArray(store.UsersByRoles(roleCodes).Select(u => (JsonNode)u).ToArray())));

            // Works and cases
            foreach (bool isWork in new[] { true, false })
            {
                string kind = isWork ? "Work" : "Case";
                app.MapGet($"/api/{kind}", (HttpContext context, string currentActivityName, string dateTimeSince, int? limit, string loadToOlder, string keyword) =>
                    Json(new JsonArray(store.List(isWork, Session(context), currentActivityName, keyword, dateTimeSince, limit ?? -1,
                        !bool.TryParse(loadToOlder, out bool older) || older).Select(i => (JsonNode)i).ToArray())));
                app.MapGet($"/api/{kind}/{{id:guid}}", (HttpContext context, Guid id) => Json(store.Get(isWork, Session(context), id)));
                app.MapGet($"/api/{kind}Count", (HttpContext context) => Json(store.Counts(isWork, Session(context))));
                app.MapGet($"/api/Outdated{kind}s", (HttpContext context) => Json(store.Outdated(isWork, Session(context))));
                app.MapPost($"/api/{kind}/{{action}}", async (HttpContext context, string action) =>
                    Json(store.Submit(isWork, action, await ReadObject(context), Session(context))));
            }
            app.MapPost("/api/Work/ApprovalProcesses", async (HttpContext context) =>
            {
                // A block body: an expression-bodied async lambda on HttpContext alone would be taken
                // as a RequestDelegate and its result dropped.
                var work = await ReadObject(context);
                return Json(store.ApprovalProcesses(work));
            });
            app.MapGet("/vendorapi/Work", (HttpContext context) =>
                Json(new JsonArray(store.List(true, Session(context), null, null, null, -1, true).Select(i => (JsonNode)i).ToArray())));

            // Attachments
            app.MapGet("/api/Attachment/{id:guid}", (HttpContext context, Guid id) => Json(store.Attachment(id, Session(context))));
            app.MapGet("/api/Attachment/{id:guid}/FileBytes", (HttpContext context, Guid id) => Json(store.AttachmentBytes(id, Session(context))));
            app.MapGet("/api/AttachmentsByAttachedObject/{id:guid}", (HttpContext context, Guid id) => Json(store.AttachmentsByOwner(id, Session(context))));

            // Exceptions the app reports: kept and printed, never refused.
            app.MapPost("/api/Exception", async (HttpContext context) =>
            {
                JsonNode report;
                try
                {
                    report = await ReadBody(context);
                }
                catch (JsonException)
                {
                    report = null;
                }
                store.LogException(report);
                return Results.Ok();
            });

            app.Run();
        }

        static Session Session(HttpContext context)
        {
            return (Session)context.Items[SessionItem];
        }

        static async Task<JsonNode> ReadBody(HttpContext context)
        {
            string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, Store.NodeOptions);
        }

        static async Task<JsonObject> ReadObject(HttpContext context)
        {
            return (await ReadBody(context))?.AsObject() ?? new JsonObject(Store.NodeOptions);
        }

        /// <summary>
        /// 200 with the value as JSON (strings quoted, as the app deserializes them); a missing
        /// object is 404 with an empty body.
        /// </summary>
        static IResult Json(object value)
        {
            if (value == null) return Results.NotFound();
            string text = value is JsonNode node ? node.ToJsonString(WriteOptions) : JsonSerializer.Serialize(value, WriteOptions);
            return Results.Content(text, "application/json; charset=utf-8");
        }

        static Task WriteMessage(HttpContext context, int statusCode, string message)
        {
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(new JsonObject { ["Message"] = message }.ToJsonString(WriteOptions));
        }
    }
}
