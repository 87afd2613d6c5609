// Stand-in for the drug app's backend: the routes that 005's clients call, on 127.0.0.1, state in memory.
// Run alone: dotnet run --project stubs/DrugApiServer -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse;
using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;
using ValroNix.Api.ServiceContract.Portable.Tracking.RequestResponse;

namespace DrugApiServer
{
    public static class Program
    {
        // A blank 1x1 PNG, served for every pill image and thumbnail.
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        public static void Main(string[] args) => Build(args, false).Run();

        /// <summary>Starts the server in this process on url ("http://127.0.0.1:0" takes a free port); the bound address is in Urls.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url }, true);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static WebApplication Build(string[] args, bool quiet)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            if (quiet)
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var store = new DrugStore(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "SeedData.json"));

            // The clients join base + "/" + "/api/...", so paths arrive as "//api/..."; fold repeated slashes before routing.
            app.Use((ctx, next) =>
            {
                ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "", "/{2,}", "/"));
                return next(ctx);
            });
            app.UseRouting();

            app.MapPost("/token", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                if (form["grant_type"] != "password")
                    return Json(new { error = "unsupported_grant_type" }, 400);
                var token = store.SignIn(form["username"], form["password"]);
                if (token == null)
                    return Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, 400);
                return Json(new Dictionary<string, object>
                {
                    ["access_token"] = token.Value.Token, ["token_type"] = "bearer", ["expires_in"] = (int)(token.Value.Expires - token.Value.Issued).TotalSeconds,
                    ["userName"] = form["username"].ToString(), [".issued"] = token.Value.Issued.ToString("o"), [".expires"] = token.Value.Expires.ToString("o")
                });
            });

            app.MapGet("/pillimages/{**path}", () => Results.Bytes(BlankPng, "image/png"));

            var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
            {
                var account = store.Authorize(ctx.HttpContext.Request.Headers.Authorization);
                if (account == null)
                    return Json(new { Message = "Authorization has been denied for this request." }, 401);
                ctx.HttpContext.Items[nameof(Account)] = account;
                return await next(ctx);
            });
            static Account Me(HttpRequest req) => (Account)req.HttpContext.Items[nameof(Account)];

            api.MapGet("/Account/UserInfo", (HttpRequest req) =>
            {
                var a = Me(req);
                return Json(new { a.Id, a.Email, HasRegistered = true, a.FirstName, a.LastName, a.WorkZipCode, a.NetworkId, a.Profession, a.Specialty, a.PasswordConfirmed });
            });
            api.MapPost("/Account/UpdateAccount", async (HttpRequest req) => Answer(store.UpdateAccount(Me(req), await Read<RegisterBindingModel>(req))));
            api.MapPost("/Account/ChangePassword", async (HttpRequest req) => Answer(store.ChangePassword(Me(req), await Read<ChangePasswordBindingModel>(req))));
            api.MapPost("/Account/SetConfirmedPassword", async (HttpRequest req) =>
            {
                var m = await Read<ChangeTempPasswordBindingModel>(req);
                return Answer(store.SetPassword(Me(req), m.NewPassword, m.ConfirmPassword));
            });
            api.MapPost("/Account/ChangeEmail", async (HttpRequest req) => Answer(store.ChangeEmail(Me(req), await Read<ChangeEmailBindingModel>(req))));

            api.MapGet("/Admin/GetProfessionSpecialtyInfo", () => Json(new GetProfessionSpecialtyInfoResponse { ProfessionSpecialtyInfo = store.Seed.ProfessionSpecialtyInfo }));
            api.MapGet("/Admin/GetEncodedNetworkId", (string networkId) =>
                Json(new GetEncodedNetworkIdResponse { EncodedNetworkId = Convert.ToBase64String(Encoding.UTF8.GetBytes(networkId ?? "")) }));
            api.MapPost("/Admin/Register", async (HttpRequest req) => Answer(store.Register(await Read<AdminRegisterBindingModel>(req))));
            api.MapPost("/Admin/ForgotPassword", async (HttpRequest req) => Answer(store.ForgotPassword((await Read<AdminRegisterBindingModel>(req)).Email)));
            api.MapPost("/Admin/NetworkIDReregister", async (HttpRequest req) => Answer(store.Reregister(await Read<AdminRegisterBindingModel>(req))));
            api.MapGet("/Admin/IsUserKeyExist", (string key) => Results.Content(store.IsUserKeyExist(key) ? "true" : "false", "application/json"));
            api.MapGet("/Admin/GetLegalText", (long dbVersion) =>
                Json(new GetLegalTextResponse { InfoList = store.Seed.LegalTexts.Where(t => t.VersionId > dbVersion).ToList() }));

            api.MapGet("/Mobile/GetDatabase", (long dbVersion, bool versionInfoOnly) =>
            {
                var tables = store.Changes(dbVersion);
                return Json(new GetDatabaseResponse { Tables = versionInfoOnly ? new ValroNix.Api.ServiceContract.Portable.Mobile.Info.Tables { tblVersion = tables.tblVersion } : tables });
            });
            api.MapGet("/Mobile/GetDrugSummarySection", (int id) =>
            {
                var section = store.Sections(new[] { id }).FirstOrDefault();
                return section == null ? Json(new { Message = $"No section {id}." }, 404) : Json(new GetDrugSummarySectionResponse { Section = section });
            });
            api.MapPost("/Mobile/GetDrugSummarySections", async (HttpRequest req) =>
                Json(new GetDrugSummarySectionsResponse { Sections = store.Sections(await Read<int[]>(req) ?? new int[0]) }));
            api.MapGet("/Mobile/GetFullLabel", (int drugLabelId) =>
            {
                var label = store.FullLabel(drugLabelId);
                return label == null ? Json(new { Message = $"No label {drugLabelId}." }, 404) : Json(new GetFullLabelResponse { LabelInfo = label });
            });
            api.MapGet("/Mobile/GetGSDDProductsByName", (int limit, string productNameContains = "") =>
                Json(new GetGSDDProductsResponse { Products = store.Products(productNameContains, limit) }));
            api.MapGet("/Mobile/GetInteraction", (string productIdList) =>
                Json(new GetInteractionResponse { DrugDrugResults = store.Interactions(productIdList) }));
            api.MapGet("/Mobile/GetPillLookup", () => Json(new GetPillLookupResponse
            {
                DrugColorList = store.Seed.DrugColorList, DrugShapeList = store.Seed.DrugShapeList, DrugScoringList = store.Seed.DrugScoringList
            }));
            api.MapGet("/Mobile/GetPillSearchResults", (int drugcolorId, int drugShapeId, int drugScoringId, string appURL, string thumbNailFolder, int limit, string imprint1 = "", string imprint2 = "") =>
                Json(new GetPillIdentifierResponse { Products = store.FindPills(imprint1, imprint2, drugcolorId, drugShapeId, drugScoringId, appURL, thumbNailFolder, limit) }));
            api.MapGet("/Mobile/GetDrugCompareGroupInfo", () => Json(new GetDrugCompareGroupInfoResponse { CompareGroups = store.Seed.CompareGroups }));
            api.MapGet("/Mobile/GetLegacyDrugSummaryMappings", () => Json(new GetLegacyDrugSummaryMappingsResponse { Mappings = store.Seed.LegacyMappings }));

            api.MapPost("/Tracking/TrackEvent", async (HttpRequest req) =>
            {
                var request = await Read<TrackEventRequest>(req);
                lock (store.Events) store.Events.Add(request);
                return Json(new TrackEventResponse());
            });

            return app;
        }

        // Bodies are read and written with Newtonsoft.Json, which follows 005's [DataContract]/[DataMember(Name)].
        static async Task<T> Read<T>(HttpRequest req)
        {
            using var reader = new StreamReader(req.Body);
            return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        static IResult Json(object value, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        // The string POSTs: success is any 2xx; an error is a {Message} the client shows as it is.
        static IResult Answer(string error) => error == null ? Results.Ok() : Json(new { Message = error }, 400);
    }
}
