// Part of the stand-in for the club's server: the signed-in user's profile, linked clients and confirmations.
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/users reads of the signed-in user.</summary>
    public static class UsersApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/users/profile.json", true, Profile);
            routes.Get("/users/clients/linked.json", true, LinkedClients);
            routes.Get("/users/confirmations.json", true, Confirmations);
            routes.Get("/users/confirmations/confirm.json", true, Confirm);
        }

        static Reply Profile(Call call)
        {
            var profile = Shapes.Profile(call.Data, call.User);
            profile["cover_photo"] = call.Absolute((string)profile["cover_photo"]);
            return Reply.Ok(new JsonObject { ["user"] = profile });
        }

        /// <summary>The user's linked clients (the user first with include_self), paged by limit {start, count}.</summary>
        static Reply LinkedClients(Call call)
        {
            var ids = Nodes.Ids(call.User["linked_client_ids"]).ToList();
            if ((bool?)call.Json["include_self"] == true)
                ids.Insert(0, (long)call.User["id"]);
            var clients = ids.Select(id => call.Data.Find("users", id)).Where(x => x != null).ToList();

            var paged = call.Page(clients);
            return Reply.Ok(new JsonObject
            {
                ["clients"] = new JsonArray(paged.Select(x => (JsonNode)Shapes.Client(x)).ToArray()),
                ["count"] = clients.Count
            });
        }

        /// <summary>The user's confirmations not yet confirmed (Serialize.Confirmation.Index).</summary>
        static Reply Confirmations(Call call)
        {
            var pending = call.Data.All("confirmations")
                .Where(x => (long?)x["user_id"] == call.Session.UserId && (bool?)x["confirmed"] != true)
                .Select(x => (JsonNode)Nodes.Pick(x, "id", "type", "actual_confirmation_type", "text", "image_urls", "access_pin", "norm_set"))
                .ToArray();
            return Reply.Ok(new JsonObject { ["confirmations"] = new JsonArray(pending) });
        }

        /// <summary>Confirms the user's pending confirmation {confirmation: {id, type}}.</summary>
        static Reply Confirm(Call call)
        {
            var id = (long?)call.Value("confirmation", "id");
            var confirmation = call.Data.All("confirmations")
                .FirstOrDefault(x => (long?)x["id"] == id && (long?)x["user_id"] == call.Session.UserId && (bool?)x["confirmed"] != true);
            if (confirmation == null)
                return Reply.Error(404, "No such pending confirmation.", "confirmation", "invalid");

            confirmation["confirmed"] = true;
            return Reply.Ok();
        }
    }
}
