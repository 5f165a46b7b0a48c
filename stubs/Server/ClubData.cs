// Part of the stand-in for the club's server: the club's data, read from data.json, and what the server
// keeps while it runs (sessions, recorded requests and stats).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>
    /// The club's data in memory: one JSON array per resource (data.json's top-level keys). Handlers run under
    /// <see cref="Sync"/>, so they read and change it freely.
    /// </summary>
    public class ClubData
    {
        #region Data

        public JsonObject Root { get; }

        public object Sync { get; } = new object();

        /// <summary>When the server started (UTC); days in the data count from its date.</summary>
        public DateTime StartedAt { get; } = DateTime.UtcNow;

        /// <summary>Open sessions by token.</summary>
        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();

        /// <summary>Every API request in order of arrival.</summary>
        public List<RecordedRequest> Requests { get; } = new List<RecordedRequest>();

        /// <summary>Bodies sent to /stats (usage ticks), in order of arrival.</summary>
        public List<JsonObject> Stats { get; } = new List<JsonObject>();

        /// <summary>Emails a password reset was sent to.</summary>
        public List<string> PasswordResets { get; } = new List<string>();

        #endregion

        public ClubData(JsonObject root)
        {
            Root = root;
        }

        public static ClubData Load(string path)
        {
            return new ClubData(JsonNode.Parse(File.ReadAllText(path)).AsObject());
        }

        #region Lookups

        /// <summary>The items of a resource; an absent resource reads as an empty one.</summary>
        public IEnumerable<JsonObject> All(string resource)
        {
            return (Root[resource] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        public JsonObject Find(string resource, long? id)
        {
            return id == null ? null : All(resource).FirstOrDefault(x => (long?)x["id"] == id);
        }

        public JsonObject UserOf(Session session) => Find("users", session?.UserId);

        public JsonObject ClubOf(JsonObject user) => Find("clubs", (long?)user?["club_id"]);

        #endregion
    }

    /// <summary>A signed-in identity and the user it currently acts as.</summary>
    public class Session
    {
        public string Token { get; set; }
        public long IdentityId { get; set; }
        public long UserId { get; set; }

        /// <summary>The roles signed in with; null for all.</summary>
        public List<string> Roles { get; set; }
    }

    /// <summary>One request as the server saw it.</summary>
    public class RecordedRequest
    {
        public DateTime At { get; set; }
        public string Method { get; set; }
        public string Path { get; set; }
        public JsonObject Json { get; set; }
        public long? UserId { get; set; }
        public int Status { get; set; }
        public Dictionary<string, string> Cookies { get; set; }
    }
}
