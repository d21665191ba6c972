// Stand-in for the back-office server's store: the data file (tenants, users, codes, trips, notifications) and what the app sends, kept in memory per run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace BackOffice
{
    public sealed record Token(string Tenant, string UserId, string Device, DateTime Expires);

    public sealed class Session
    {
        public string Tenant, UserId, Csrf;
        public DateTime CsrfExpires;
    }

    public sealed class BackOfficeState
    {
        public static readonly JsonNodeOptions Options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public readonly JsonObject Data;
        public readonly string ImagesDir;
        public readonly DateTime MaintenanceStart, MaintenanceEnd;
        public readonly HashSet<string> UsedCodes = new HashSet<string>();
        public readonly Dictionary<string, Token> Tokens = new Dictionary<string, Token>();
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        /// <summary>Keyed "tenant/user".</summary>
        public readonly Dictionary<string, HashSet<string>> HiddenNotifications = new Dictionary<string, HashSet<string>>(), NotificationTokens = new Dictionary<string, HashSet<string>>();
        /// <summary>Keyed "tenant/user/slice key".</summary>
        public readonly Dictionary<string, JsonNode> CalendarSlices = new Dictionary<string, JsonNode>();
        public readonly List<JsonNode> ErrorLogs = new List<JsonNode>(), MetricLogs = new List<JsonNode>();

        /// <summary>maintenanceEnd (the command-line option) opens a window from now until then; otherwise the file's "maintenance" {start, end} applies.</summary>
        public BackOfficeState(string dataFile, string maintenanceEnd)
        {
            Data = JsonNode.Parse(File.ReadAllText(dataFile), Options).AsObject();
            ImagesDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "images");
            var window = Data["maintenance"];
            MaintenanceStart = maintenanceEnd != null ? DateTime.Now : window != null ? Date(window["start"]) : DateTime.MinValue;
            MaintenanceEnd = maintenanceEnd != null ? DateTime.Parse(maintenanceEnd, CultureInfo.InvariantCulture) : window != null ? Date(window["end"]) : DateTime.MinValue;
        }

        public bool InMaintenance => MaintenanceStart <= DateTime.Now && DateTime.Now < MaintenanceEnd;

        public JsonObject Tenant(string tenant) => Data["tenants"][tenant]?.AsObject();

        public JsonObject User(string tenant, string userId) => Tenant(tenant)?["users"].AsArray().FirstOrDefault(u => (string)u["id"] == userId)?.AsObject();

        public HashSet<string> Set(Dictionary<string, HashSet<string>> sets, Session session)
        {
            var key = session.Tenant + "/" + session.UserId;
            return sets.TryGetValue(key, out var set) ? set : sets[key] = new HashSet<string>();
        }

        /// <summary>A number is days from today (trips stay in the app's window whenever it runs); a string is a date.</summary>
        public static DateTime Date(JsonNode node) =>
            node is null ? DateTime.MaxValue
            : node.GetValueKind() == System.Text.Json.JsonValueKind.Number ? DateTime.Today.AddDays((double)node)
            : DateTime.Parse((string)node, CultureInfo.InvariantCulture);
    }
}
