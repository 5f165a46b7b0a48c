// Part of the stand-in for the club's server: the club's identity types and the members' access identities (the
// cards and phones the club's access control knows them by).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>
    /// /clubs/identity_types and /identity: a member lists their identities, registers a phone (one identity per
    /// value and type, at most max_per_client per member) or moves an identity to a new value once
    /// min_days_between_changes have passed since its last change.
    /// </summary>
    public static class IdentityApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/clubs/identity_types.json", true, IdentityTypes);
            routes.Get("/identity.json", true, Identities);
            routes.Post("/identity.json", true, Create);
            routes.Put("/identity/{id}.json", true, Update);
        }

        static Reply IdentityTypes(Call call)
        {
            var types = TypesOf(call).Select(x => (JsonNode)Type(x)).ToArray();
            return Reply.Ok(new JsonObject { ["identity_types"] = new JsonArray(types) });
        }

        /// <summary>The signed-in user's identities (Serialize.Identity.Model).</summary>
        static Reply Identities(Call call)
        {
            var list = call.Data.All("access_identities").Where(x => (long?)x["user_id"] == call.Session.UserId)
                .Select(x => (JsonNode)Identity(call.Data, x)).ToArray();
            return Reply.Ok(new JsonObject { ["identities"] = new JsonArray(list) });
        }

        /// <summary>{identity: {value, identities_type_id}} for the signed-in user.</summary>
        static Reply Create(Call call)
        {
            var value = (string)call.Value("identity", "value");
            var type = TypesOf(call).FirstOrDefault(x => (long)x["id"] == ((long?)call.Value("identity", "identities_type_id") ?? 0));
            if (type == null)
                return Reply.Error(422, "Unknown identity type.", "identities_type", "invalid");
            var refused = Refusal(call.Data, type, value, null);
            if (refused != null)
                return refused;
            if (OfType(call.Data, type).Count(x => (long?)x["user_id"] == call.Session.UserId) >= ((long?)type["max_per_client"] ?? 1))
                return Reply.Error(422, "No more identities of this type may be added.", "identities_type", "too_many");

            var identity = new JsonObject
            {
                ["id"] = call.Data.All("access_identities").Select(x => (long)x["id"]).DefaultIfEmpty(800).Max() + 1,
                ["user_id"] = call.Session.UserId,
                ["identities_type_id"] = (long)type["id"],
                ["value"] = value,
                ["updated_at"] = DateTime.UtcNow
            };
            Items(call.Data).Add(identity);
            return Reply.Ok(new JsonObject { ["identity"] = Identity(call.Data, identity) });
        }

        /// <summary>{id, identity: {value, user_id}}: the signed-in user's identity moves to a new value and user.</summary>
        static Reply Update(Call call)
        {
            var identity = call.Data.All("access_identities").FirstOrDefault(x => (long)x["id"] == call.RouteId() && (long?)x["user_id"] == call.Session.UserId);
            if (identity == null)
                return Reply.Error(404, "No such identity.", "id", "invalid");
            var userId = (long?)call.Value("identity", "user_id") ?? call.Session.UserId;
            if (userId != call.Session.UserId && !Nodes.Ids(call.User["linked_client_ids"]).Contains(userId))
                return Reply.Error(403, "Not your client.", "user_id", "invalid");
            var type = call.Data.Find("identity_types", (long?)identity["identities_type_id"]);
            if ((DateTime)identity["updated_at"] > DateTime.UtcNow.AddDays(-((int?)type?["min_days_between_changes"] ?? 0)))
                return Reply.Error(422, "This identity was changed too recently.", "updated_at", "too_soon");
            var value = (string)call.Value("identity", "value");
            var refused = Refusal(call.Data, type, value, identity);
            if (refused != null)
                return refused;

            identity["value"] = value;
            identity["user_id"] = userId;
            identity["updated_at"] = DateTime.UtcNow;
            return Reply.Ok(new JsonObject { ["identity"] = Identity(call.Data, identity) });
        }

        /// <summary>An empty value, or one another identity of the type already holds, is refused.</summary>
        static Reply Refusal(ClubData data, JsonObject type, string value, JsonObject self)
        {
            if (string.IsNullOrWhiteSpace(value))
                return Reply.Error(422, "The value can't be blank.", "value", "blank");
            if (OfType(data, type).Any(x => x != self && (string)x["value"] == value))
                return Reply.Error(422, "The value has already been taken.", "value", "taken");
            return null;
        }

        static JsonArray Items(ClubData data) => (JsonArray)(data.Root["access_identities"] ??= new JsonArray());

        static IEnumerable<JsonObject> TypesOf(Call call) =>
            call.Data.All("identity_types").Where(x => (long?)x["club_id"] == (long?)call.Club?["id"]);

        static IEnumerable<JsonObject> OfType(ClubData data, JsonObject type) =>
            data.All("access_identities").Where(x => (long?)x["identities_type_id"] == (long?)type?["id"]);

        /// <summary>Serialize.IdentitiesType.Model</summary>
        static JsonObject Type(JsonObject type) => Nodes.Pick(type, "id", "name", "entity_type", "max_per_client", "min_days_between_changes");

        /// <summary>Serialize.Identity.Model</summary>
        static JsonObject Identity(ClubData data, JsonObject identity)
        {
            var result = Nodes.Pick(identity, "id", "value", "user_id", "updated_at");
            var type = data.Find("identity_types", (long?)identity["identities_type_id"]);
            result["identities_type"] = type == null ? null : Type(type);
            return result;
        }
    }
}
