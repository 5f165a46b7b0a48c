// Part of the stand-in for the club's server: what the member's settings pages read and save besides the profile:
// countries, notification settings, who may book for whom, and the calendar feed.
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/lookups/countries, /settings/notification_settings_sets, /users/profile/permissions and subscribe_calendar.</summary>
    public static class SettingsApi
    {
        /// <summary>The notification settings a new personal set starts with, both on.</summary>
        static readonly string[] GlobalKeys = { "global_notifications_enabled", "global_notifications_by_pushes_enabled" };

        public static void Map(Routes routes)
        {
            routes.Get("/lookups/countries.json", true, Countries);
            routes.Get("/settings/notification_settings_sets/personal.json", true, PersonalNotificationSettings);
            routes.Put("/settings/notification_settings_sets/{id}.json", true, UpdateNotificationSettings);
            routes.Put("/users/profile/permissions.json", true, UpdatePermissions);
            routes.Put("/users/profile/subscribe_calendar.json", true, SubscribeCalendar);
        }

        static Reply Countries(Call call)
        {
            var list = call.Data.All("countries").OrderBy(x => (string)x["name"]).Select(x => (JsonNode)Nodes.Pick(x, "id", "name")).ToArray();
            return Reply.Ok(new JsonObject { ["countries"] = new JsonArray(list) });
        }

        /// <summary>
        /// The user's own notification settings set (made with the global keys on when the user has none); when a
        /// lead client has the user's emails redirected to them, the set says so and names the lead client.
        /// </summary>
        static Reply PersonalNotificationSettings(Call call)
        {
            var set = SetOf(call.Data, call.User);
            var result = (JsonObject)Nodes.Copy(set);
            var lead = call.Data.All("users").FirstOrDefault(x => Nodes.Ids(x["linked_client_ids"]).Contains((long)call.User["id"])
                && Nodes.Ids(Permissions(x)["email_redirection_for"]).Contains((long)call.User["id"]));
            result["global_notifications_enabled_by_lead_client"] = lead != null;
            result["lead_client_name"] = lead == null ? null : Shapes.Name(lead);
            return Reply.Ok(new JsonObject { ["notification_settings_set"] = result });
        }

        /// <summary>Saves the recipients of each setting {notification_settings_set: {notification_settings_attributes}}.</summary>
        static Reply UpdateNotificationSettings(Call call)
        {
            var set = SetOf(call.Data, call.User);
            if ((long)set["id"] != call.RouteId())
                return Reply.Error(404, "No such notification settings set of yours.", "id", "invalid");

            var settings = set["notification_settings"].AsArray();
            foreach (var attributes in (call.Value("notification_settings_set", "notification_settings_attributes") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var setting = settings.OfType<JsonObject>().FirstOrDefault(x => (long?)x["id"] == (long?)attributes["id"] || (string)x["key"] == (string)attributes["key"]);
                if (setting == null)
                    settings.Add(setting = new JsonObject { ["id"] = (long)set["id"] * 10 + settings.Count, ["notification_settings_set_id"] = (long)set["id"], ["key"] = (string)attributes["key"] });
                foreach (var recipient in attributes.Where(x => x.Key.StartsWith("to_")).ToList())
                    setting[recipient.Key] = Nodes.Copy(recipient.Value);
            }
            return Reply.Ok(new JsonObject { ["notification_settings_set"] = Nodes.Copy(set) });
        }

        /// <summary>
        /// Keeps who may book for {user: {id, hashed_permissions: {client: {book_for, email_redirection_for}}}} (the member or one
        /// of their linked clients), and whose emails go to them; every id must be of the member's household.
        /// </summary>
        static Reply UpdatePermissions(Call call)
        {
            var household = Nodes.Ids(call.User["linked_client_ids"]).Prepend((long)call.User["id"]).ToList();
            var userId = (long?)call.Value("user", "id");
            if (userId == null || !household.Contains(userId.Value))
                return Reply.Error(403, "You can't change this member's permissions.", "user_id", "invalid");

            var permissions = new JsonObject();
            foreach (var key in new[] { "book_for", "email_redirection_for" })
            {
                var ids = Nodes.Ids(call.Value("user", "hashed_permissions", "client", key)).Distinct().ToList();
                if (ids.Any(id => !household.Contains(id)))
                    return Reply.Error(422, "Only members of your household can be named.", key, "invalid");
                permissions[key] = new JsonArray(ids.Select(id => (JsonNode)id).ToArray());
            }
            call.Data.Find("users", userId)["hashed_permissions"] = permissions;
            return Reply.Ok();
        }

        /// <summary>The link of the member's calendar feed; force makes a new one (the old link stops).</summary>
        static Reply SubscribeCalendar(Call call)
        {
            if ((bool?)call.Json["force"] == true || call.User["calendar_token"] == null)
                call.User["calendar_token"] = System.Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            var link = $"webcal://{call.Context.Request.Host}{ClubServer.Prefix}/users/calendar/{(string)call.User["calendar_token"]}.ics";
            return Reply.Ok(new JsonObject { ["subscribable_calendar_link"] = link });
        }

        /// <summary>The user's hashed_permissions, with empty lists where none are kept.</summary>
        public static JsonObject Permissions(JsonObject user)
        {
            var kept = user["hashed_permissions"] as JsonObject;
            return new JsonObject
            {
                ["book_for"] = Nodes.Copy(kept?["book_for"]) ?? new JsonArray(),
                ["email_redirection_for"] = Nodes.Copy(kept?["email_redirection_for"]) ?? new JsonArray()
            };
        }

        static JsonObject SetOf(ClubData data, JsonObject user)
        {
            var set = data.All("notification_settings_sets").FirstOrDefault(x => (long?)x["user_id"] == (long)user["id"]);
            if (set != null)
                return set;

            var id = NextId(data, "notification_settings_sets");
            set = new JsonObject
            {
                ["id"] = id,
                ["club_id"] = Nodes.Copy(user["club_id"]),
                ["user_id"] = (long)user["id"],
                ["notification_settings"] = new JsonArray(GlobalKeys.Select((key, i) => (JsonNode)new JsonObject
                {
                    ["id"] = id * 10 + i, ["notification_settings_set_id"] = id, ["key"] = key, ["to_client"] = true
                }).ToArray())
            };
            data.Root["notification_settings_sets"] ??= new JsonArray();
            data.Root["notification_settings_sets"].AsArray().Add(set);
            return set;
        }

        /// <summary>An id above those of the resource (601 when it has none).</summary>
        public static long NextId(ClubData data, string resource) =>
            data.All(resource).Select(x => (long)x["id"]).DefaultIfEmpty(600).Max() + 1;
    }
}
