// Stand-in for the company's back-office server: the routes of the app's Refit interfaces (IKDS*Api) and of the URLs its sign-in hands out.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BackOffice
{
    public static class BackOfficeServer
    {
        public const string SessionCookie = "BackOfficeSession";
        public const string CsrfHeader = "X-Request-Verification-Token";

        static readonly string[] Rights = { "canUseNeo", "canBookTrip", "canUseNeoExpense", "canUseExpense", "canUseNeoVoiceRecognition", "canSubmitExpenseReport", "canUseTravel", "isSupervisor", "isDelegate", "isSubstitute", "isImageReceiptEnabled" };
        static readonly string[] Pages = { "myTripsUrl", "/#trips", "trips", "/#trips", "expenseInbox", "/expense/#expenseboxes", "tripsToSupervise", "/#supervision/trips", "expenseReportsToSupervise", "/expense/#supervision/reports", "cashAdvancesToSupervise", "/expense/#supervision/cashadvances", "supervision", "/#supervision", "exchangeRates", "/expense/#exchangerates" };

        /// <summary>Starts the server on url (port 0 picks a free one: read app.Urls) with the data file, by default data.json beside the program.</summary>
        public static WebApplication Start(string url, string dataFile = null) =>
            Start(dataFile == null ? new[] { "--urls", url } : new[] { "--urls", url, "--data", dataFile });

        /// <summary>Options: --urls, --data &lt;file&gt;, --maintenance &lt;end date&gt; (a maintenance window from now until then).</summary>
        public static WebApplication Start(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var state = new BackOfficeState(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "BackOfficeData", "data.json"), builder.Configuration["maintenance"]);
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            Map(app, state);
            app.Start();
            return app;
        }

        static void Map(WebApplication app, BackOfficeState state)
        {
            app.Use(async (http, next) =>
            {
                if (state.InMaintenance && http.Request.Path != "/maintenance")
                {
                    http.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                    return;
                }
                await next();
            });

            app.MapGet("/maintenance", () => Json(new JsonObject
            {
                ["maintenance"] = DateTime.Now < state.MaintenanceEnd ? new JsonObject { ["StartDate"] = state.MaintenanceStart, ["EndDate"] = state.MaintenanceEnd } : null
            }));

            var corporate = app.MapGroup("/{tenant}/1/Corporate.svc");

            corporate.MapGet("/Ping", (string tenant) => state.Tenant(tenant) is null ? Results.NotFound() : Results.Text("true"));

            corporate.MapPost("/TokenAccessActivation", async (string tenant, HttpContext http) =>
            {
                var body = await ReadJson(http);
                var code = (string)body["activationCode"];
                lock (state)
                {
                    var entry = state.Tenant(tenant)?["activationCodes"].AsArray().FirstOrDefault(c => (string)c["code"] == code);
                    if (entry is null || state.UsedCodes.Contains(tenant + "/" + code))
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    // Duration is the app's ActivationDurations, as its name or its number (the order of "activationDurations").
                    var durations = state.Data["activationDurations"].AsObject();
                    var asked = body["duration"];
                    var days = asked is null ? durations.First().Value
                        : asked.GetValueKind() == System.Text.Json.JsonValueKind.Number ? durations.ElementAtOrDefault((int)asked).Value
                        : durations[(string)asked];
                    if (days is null)
                    {
                        return Results.BadRequest();
                    }
                    state.UsedCodes.Add(tenant + "/" + code);
                    var token = new Token(tenant, (string)entry["user"], $"{body["deviceType"]} {body["deviceModel"]} {body["deviceOS"]}", DateTime.Now.AddDays((double)days));
                    var value = Guid.NewGuid().ToString("N");
                    state.Tokens[value] = token;
                    return Json(new JsonObject { ["token"] = value, ["expirationDate"] = token.Expires });
                }
            });

            corporate.MapPost("/SignIn/Token", async (string tenant, HttpContext http) =>
            {
                var body = await ReadJson(http);
                lock (state)
                {
                    if (!state.Tokens.TryGetValue((string)body?["token"] ?? "", out var token) || token.Tenant != tenant || token.Expires <= DateTime.Now)
                    {
                        return Results.Unauthorized();
                    }
                    var user = state.User(tenant, token.UserId);
                    if (user is null || !(bool)user["active"])
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    var sessionId = Guid.NewGuid().ToString("N");
                    state.Sessions[sessionId] = new Session { Tenant = tenant, UserId = token.UserId };
                    http.Response.Cookies.Append(SessionCookie, sessionId, new CookieOptions { Path = "/" + tenant, HttpOnly = true });
                    var expand = http.Request.Query["$expand"].ToString().Split(',').Contains("User");
                    return Json(UserSettings(http, state, tenant, user, expand));
                }
            });

            var neo = app.MapGroup("/{tenant}/neo");

            neo.MapGet("/Initialize/InitializationInfo", (string tenant, HttpContext http) => Call(state, http, tenant, null, false, (session, user) =>
            {
                session.Csrf = Guid.NewGuid().ToString("N");
                session.CsrfExpires = DateTime.Now.AddMinutes((double)state.Data["csrfTokenMinutes"]);
                return Json(new JsonObject { ["securityTokenValue"] = session.Csrf, ["securityTokenExpirationDate"] = session.CsrfExpires, ["serverDate"] = DateTime.Now });
            }));

            neo.MapGet("/Users/{userId}/Settings", (string tenant, string userId, HttpContext http) => Call(state, http, tenant, userId, true, (session, user) =>
                Json(new JsonObject(new[] { "isOcrEnabled", "title", "firstName", "lastName", "language", "dematerializationSpecificProcess", "analyticsEnabled", "analyticsKey" }
                    .Select(k => new System.Collections.Generic.KeyValuePair<string, JsonNode>(k, user[k]?.DeepClone()))))));

            neo.MapGet("/Users/{userId}/UICustomizationSettings", (string tenant, string userId, HttpContext http) => Call(state, http, tenant, userId, true, (session, user) =>
            {
                var ui = state.Tenant(tenant)["ui"];
                string Logo(string key) => ui[key] is null ? null : $"{TenantBase(http, tenant)}/images/{ui[key]}";
                return Json(new JsonObject
                {
                    ["headerTilesBackgroundColor"] = ui["headerTilesBackgroundColor"]?.DeepClone(),
                    ["headerTilesFontColor"] = ui["headerTilesFontColor"]?.DeepClone(),
                    ["headerLogoUrl"] = Logo("headerLogo"),
                    ["mobileHeaderLogoUrl"] = Logo("mobileHeaderLogo"),
                    ["mobileSplashScreenLogoUrl"] = Logo("mobileSplashScreenLogo")
                });
            }));

            neo.MapGet("/Users/{userId}/TripOverviews", (string tenant, string userId, HttpContext http) => Call(state, http, tenant, userId, true, (session, user) =>
            {
                var query = http.Request.Query;
                DateTime from = DateTime.Parse(query["from"], CultureInfo.InvariantCulture), to = DateTime.Parse(query["to"], CultureInfo.InvariantCulture).AddDays(1);
                // Status lists come as "A|B" (Extensions.ListToWebString); a list left out does not filter.
                string[] Statuses(string name) => query[name].SelectMany(v => v.Split('|')).Where(v => v != "").ToArray();
                bool Matches(string[] statuses, JsonNode value) => statuses.Length == 0 || statuses.Contains((string)value);
                var tripStatuses = Statuses("statusesForTrip");
                var supervisionStatuses = Statuses("statusesForSupervision");
                var trips = new JsonArray();
                foreach (var trip in state.Tenant(tenant)["trips"].AsArray().Where(t => (string)t["userId"] == userId))
                {
                    DateTime start = BackOfficeState.Date(trip["startDate"]), end = BackOfficeState.Date(trip["endDate"]);
                    if (end >= from && start < to && Matches(tripStatuses, trip["status"]) && Matches(supervisionStatuses, trip["supervisionStatus"]))
                    {
                        var copy = trip.DeepClone();
                        copy["startDate"] = start;
                        copy["endDate"] = end;
                        trips.Add(copy);
                    }
                }
                return Json(trips);
            }));

            neo.MapGet("/Users/{userId}/counters", (string tenant, string userId, HttpContext http) => Call(state, http, tenant, userId, true, (session, user) =>
            {
                var query = http.Request.Query;
                var counters = new JsonObject();
                if (query["supervision"] == "true")
                {
                    counters["supervisionTrips"] = state.Tenant(tenant)["trips"].AsArray().Count(t => (string)t["supervisorId"] == userId && (string)t["supervisionStatus"] == "SUPERVISION_REQUESTED");
                    counters["supervisionExpenseReports"] = user["expenseReportsToApprove"]?.DeepClone();
                }
                if (query["expense"] == "true")
                {
                    counters["userPendingExpenses"] = user["pendingExpenses"]?.DeepClone();
                }
                if (query["expenseDrafts"] == "true")
                {
                    counters["userDraftExpenses"] = user["draftExpenses"]?.DeepClone();
                }
                return Json(counters);
            }));

            neo.MapGet("/Users/{userId}/homeSettings", (string tenant, string userId, HttpContext http) => Call(state, http, tenant, userId, true, (session, user) =>
            {
                var hidden = state.Set(state.HiddenNotifications, session);
                return Json(new JsonObject
                {
                    ["backOfficeNotifications"] = new JsonArray(state.Tenant(tenant)["notifications"].AsArray().Where(n => !hidden.Contains((string)n["id"])).Select(n => n.DeepClone()).ToArray())
                });
            }));

            neo.MapPost("/hiddenNotifications", async (string tenant, HttpContext http) =>
            {
                var body = await ReadJson(http);
                return Call(state, http, tenant, null, true, (session, user) =>
                {
                    state.Set(state.HiddenNotifications, session).UnionWith(body["ids"].AsArray().Select(id => (string)id));
                    return Results.NoContent();
                });
            });

            neo.MapPost("/notifications/mobile", async (string tenant, HttpContext http) =>
            {
                var body = await ReadJson(http);
                return Call(state, http, tenant, null, true, (session, user) =>
                {
                    var tokens = state.Set(state.NotificationTokens, session);
                    tokens.Remove((string)body["oldNotificationToken"] ?? "");
                    if (body["notificationToken"]?["value"] is JsonNode value)
                    {
                        tokens.Add((string)value);
                    }
                    return Json(true);
                });
            });

            // Checksums of the slices stored for the keys asked; keys never sent are left out.
            neo.MapGet("/Users/{userId}/Calendar/Slices", (string tenant, string userId, HttpContext http) => Call(state, http, tenant, userId, false, (session, user) =>
            {
                var slices = new JsonObject();
                foreach (var key in http.Request.Query["keys"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (state.CalendarSlices.TryGetValue($"{tenant}/{userId}/{key}", out var slice))
                    {
                        var checksum = slice.DeepClone().AsObject();
                        checksum.Remove("payload");
                        slices[key] = checksum;
                    }
                }
                return Json(slices);
            }));

            neo.MapPut("/Users/{userId}/Calendar/Slices/{sliceKey}", async (string tenant, string userId, string sliceKey, HttpContext http) =>
            {
                var body = await ReadJson(http);
                return Call(state, http, tenant, userId, true, (session, user) =>
                {
                    state.CalendarSlices[$"{tenant}/{userId}/{sliceKey}"] = body;
                    return Json(body);
                });
            });

            neo.MapPost("/log/errors", async (string tenant, HttpContext http) =>
            {
                var body = await ReadJson(http);
                return Call(state, http, tenant, null, true, (session, user) =>
                {
                    state.ErrorLogs.Add(body);
                    return Results.NoContent();
                });
            });

            neo.MapPost("/logger/metrics", async (string tenant, HttpContext http) =>
            {
                var body = await ReadJson(http);
                return Call(state, http, tenant, null, true, (session, user) =>
                {
                    state.MetricLogs.Add(body);
                    return Json(true);
                });
            });

            // The expense portal page; the app reads its UI home (NeoUIHomeURL) from the script path.
            neo.MapGet("/expense", (string tenant, HttpContext http) => state.Tenant(tenant) is null ? Results.NotFound()
                : Results.Content($"<!DOCTYPE html><html><head><script type=\"text/javascript\" src=\"{UIHome(http, state, tenant)}/expense/scripts/app.js\"></script></head><body></body></html>", "text/html"));

            // The travel portal page (booking, a trip's details, approvals), for a signed-in session.
            neo.MapGet("/", (string tenant, HttpContext http) => Call(state, http, tenant, null, false, (session, user) =>
                Results.Content($"<!DOCTYPE html><html><head><script type=\"text/javascript\" src=\"{UIHome(http, state, tenant)}/scripts/app.js\"></script></head><body></body></html>", "text/html")));

            app.MapGet("/{tenant}/images/{file}", (string tenant, string file) => Image(state, tenant, file));

            app.MapGet("/{tenant}/ui_{version}/home/images/cities/{file}", (string tenant, string file) =>
                file == "images.json" && state.Tenant(tenant) is JsonObject t ? Json(t["cityImages"]) : Image(state, tenant, file));
        }

        static JsonObject UserSettings(HttpContext http, BackOfficeState state, string tenant, JsonObject user, bool expandUser)
        {
            var neo = TenantBase(http, tenant) + "/neo";
            var rights = user["rights"].AsArray().Select(r => (string)r).ToArray();
            var settings = new JsonObject
            {
                ["analyticsConfig"] = new JsonObject { ["enabled"] = user["analyticsEnabled"]?.DeepClone(), ["key"] = user["analyticsKey"]?.DeepClone() },
                ["hasSupervision"] = rights.Contains("isSupervisor") || rights.Contains("isDelegate") || rights.Contains("isSubstitute"),
                ["title"] = user["title"]?.DeepClone(),
                ["firstname"] = user["firstName"]?.DeepClone(),
                ["lastName"] = user["lastName"]?.DeepClone(),
                ["isOcrEnabled"] = user["isOcrEnabled"]?.DeepClone(),
                ["language"] = user["language"]?.DeepClone(),
                ["dematProcess"] = user["dematerializationSpecificProcess"]?.DeepClone(),
                ["webAppUrl"] = neo + "/",
                ["neoUIHomeURL"] = UIHome(http, state, tenant),
                // The user's own expiry (none: far ahead); the activation token's end limits its sign-ins.
                ["authenticationFactorExpirationDate"] = BackOfficeState.Date(user["expiry"])
            };
            if (expandUser)
            {
                var u = new JsonObject
                {
                    ["id"] = user["id"]?.DeepClone(),
                    ["neoUrl"] = neo + "/",
                    ["neoExpenseUrl"] = neo + "/expense/",
                    ["neoExpenseApiUrl"] = neo,
                    ["defaultCountryCode"] = user["defaultCountryCode"]?.DeepClone(),
                    ["defaultCurrencyCode"] = user["defaultCurrencyCode"]?.DeepClone(),
                    ["userTrips"] = new JsonArray()
                };
                for (int i = 0; i < Pages.Length; i += 2)
                {
                    u[Pages[i]] = neo + Pages[i + 1];
                }
                foreach (var right in Rights)
                {
                    u[right] = rights.Contains(right);
                }
                settings["user"] = u;
            }
            return settings;
        }

        /// <summary>Runs an API call for the session of the cookie (401 without it), with the CSRF token of InitializationInfo when asked (401 when missing or stale), for the session's own user only (403).</summary>
        static IResult Call(BackOfficeState state, HttpContext http, string tenant, string userId, bool csrf, Func<Session, JsonObject, IResult> call)
        {
            lock (state)
            {
                if (!state.Sessions.TryGetValue(http.Request.Cookies[SessionCookie] ?? "", out var session) || session.Tenant != tenant
                    || csrf && (session.Csrf is null || session.CsrfExpires <= DateTime.Now || http.Request.Headers[CsrfHeader] != session.Csrf))
                {
                    return Results.Unauthorized();
                }
                if (userId != null && userId != session.UserId)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }
                return call(session, state.User(tenant, session.UserId));
            }
        }

        static IResult Image(BackOfficeState state, string tenant, string file)
        {
            var path = Path.Combine(state.ImagesDir, file);
            return state.Tenant(tenant) is null || !File.Exists(path) || !new FileExtensionContentTypeProvider().TryGetContentType(file, out var type)
                ? Results.NotFound() : Results.File(path, type);
        }

        static string TenantBase(HttpContext http, string tenant) => $"{http.Request.Scheme}://{http.Request.Host}/{tenant}";

        static string UIHome(HttpContext http, BackOfficeState state, string tenant) => $"{TenantBase(http, tenant)}/ui_{state.Tenant(tenant)["uiVersion"]}";

        static async Task<JsonNode> ReadJson(HttpContext http) => await JsonNode.ParseAsync(http.Request.Body, BackOfficeState.Options);

        static IResult Json(JsonNode node) => Results.Text(node?.ToJsonString() ?? "null", "application/json");
    }
}
