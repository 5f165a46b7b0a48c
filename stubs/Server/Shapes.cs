// Part of the stand-in for the club's server: the club's data in the shapes of the app's reply models
// (the [JsonProperty] names of Brasalia.Core / Member.Base models).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>Builds reply objects from the data's items.</summary>
    public static class Shapes
    {
        public static string Name(JsonObject user) => $"{(string)user["first_name"]} {(string)user["last_name"]}".Trim();

        /// <summary>Serialize.User.Auth</summary>
        public static JsonObject UserAuth(ClubData data, JsonObject user)
        {
            var result = Nodes.Pick(user, "id", "alt_id", "club_id", "email", "image_url", "cover_photo_url", "type", "home_location_id", "access_pin");
            result["name"] = Name(user);
            result["club_name"] = (string)data.ClubOf(user)?["name"];
            return result;
        }

        /// <summary>Serialize.Club.Auth</summary>
        public static JsonObject ClubAuth(JsonObject club) => Nodes.Pick(club, "id", "name", "image_url", "time_zone");

        /// <summary>Sessions.Auth.Response: the session's user and club, its identity and token, and the users it opens.</summary>
        public static JsonObject Auth(ClubData data, Session session, IEnumerable<JsonObject> users)
        {
            var user = data.UserOf(session);
            return new JsonObject
            {
                ["user"] = UserAuth(data, user),
                ["club"] = ClubAuth(data.ClubOf(user)),
                ["identity"] = new JsonObject { ["id"] = session.IdentityId, ["brasalia_token"] = session.Token },
                ["users"] = new JsonArray(users.Select(x => (JsonNode)UserAuth(data, x)).ToArray())
            };
        }

        /// <summary>Serialize.Client.Index</summary>
        public static JsonObject Client(JsonObject user)
        {
            var result = Nodes.Pick(user, "id", "email", "image_url");
            result["name"] = Name(user);
            result["initials"] = string.Concat(new[] { (string)user["first_name"], (string)user["last_name"] }.Where(x => !string.IsNullOrEmpty(x)).Select(x => x[0]));
            result["hashed_permissions"] = SettingsApi.Permissions(user);
            return result;
        }

        /// <summary>Serialize.Profile.Form: the signed-in user's profile.</summary>
        public static JsonObject Profile(ClubData data, JsonObject user)
        {
            var result = Nodes.Pick(user, "id", "first_name", "last_name", "email", "locale", "default_location_id", "home_location_id", "alt_id", "access_pin");
            foreach (var key in AccountApi.ProfileFields)
                result[key] = Nodes.Copy(user[key]);
            result["is_billing_as_shipping"] = (bool?)user["is_billing_as_shipping"] ?? false;
            result["hashed_permissions"] = SettingsApi.Permissions(user);
            result["name"] = Name(user);
            result["wallet_enabled"] = (bool?)user["wallet_enabled"] ?? false;
            result["credit_card"] = user["credit_card"] == null ? null : Nodes.Pick(user["credit_card"].AsObject(), "id", "title");
            result["gocardless_mandates"] = Nodes.Copy(user["gocardless_mandates"]) ?? new JsonArray();
            result["image"] = Nodes.Copy(user["image_url"]);
            result["cover_photo"] = Nodes.Copy(user["cover_photo_url"]);
            result["is_booking_banned"] = (bool?)user["is_booking_banned"] ?? false;
            result["strike_count"] = (int?)user["strike_count"] ?? 0;
            result["strike_out_till"] = Nodes.Copy(user["strike_out_till"]);
            result["linked_clients"] = new JsonArray(Nodes.Ids(user["linked_client_ids"])
                .Select(id => data.Find("users", id)).Where(x => x != null).Select(x => (JsonNode)Client(x)).ToArray());
            return result;
        }

        /// <summary>Serialize.ServiceCategory.Index of each id, in the ids' order.</summary>
        public static JsonArray ServiceCategories(ClubData data, JsonNode ids)
        {
            return new JsonArray(Nodes.Ids(ids).Select(id => data.Find("service_categories", id))
                .Where(x => x != null).Select(x => Nodes.Copy(x)).ToArray());
        }
    }
}
