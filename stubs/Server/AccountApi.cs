// Part of the stand-in for the club's server: the signed-in member's own account: profile update and
// password change.
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>PUT /users/profile (Profile.Update) and PUT /sessions/change_password (Sessions.ChangePassword).</summary>
    public static class AccountApi
    {
        /// <summary>The fields of Serialize.Profile.Form that a member may change, stored on the user as sent.</summary>
        public static readonly string[] ProfileFields =
        {
            "title", "sex", "dob", "mobile_no", "phone_no", "work_no", "address1", "address2", "address3", "town",
            "postcode", "country_id", "locale", "default_location_id", "home_location_id", "is_billing_as_shipping",
            "delivery_address", "wallet_enabled"
        };

        public static void Map(Routes routes)
        {
            routes.Put("/users/profile.json", true, UpdateProfile);
            routes.Put("/sessions/change_password.json", true, ChangePassword);
            routes.Post("/benchmarks.json", true, CreateBenchmark);
        }

        /// <summary>
        /// Saves the profile {user: Form}: the name (split into first and last name) and the changeable fields it
        /// carries; a home location chosen ends a pending choice of home club. A blank name, an unknown location or
        /// country is refused with the errors under "user".
        /// </summary>
        static Reply UpdateProfile(Call call)
        {
            var form = call.Json["user"] as JsonObject ?? new JsonObject();
            var user = call.User;
            var name = form.ContainsKey("name") ? ((string)form["name"])?.Trim() : Shapes.Name(user);
            if (string.IsNullOrEmpty(name))
                return UserErrors("name", "blank", "Name can't be blank.");
            foreach (var key in new[] { "home_location_id", "default_location_id" })
                if ((long?)form[key] is long locationId && (long?)call.Data.Find("locations", locationId)?["club_id"] != (long?)user["club_id"])
                    return UserErrors(key, "invalid", "No such location.");
            if ((long?)form["country_id"] is long countryId && call.Data.Find("countries", countryId) == null)
                return UserErrors("country_id", "invalid", "No such country.");

            var space = name.IndexOf(' ');
            user["first_name"] = space < 0 ? name : name[..space];
            user["last_name"] = space < 0 ? "" : name[(space + 1)..].Trim();
            foreach (var key in ProfileFields.Where(form.ContainsKey))
                user[key] = Nodes.Copy(form[key]);
            if ((long?)user["home_location_id"] != null)
                Confirm(call, "select_home_club_on_reactivate");
            return Reply.Ok(new JsonObject { ["user"] = Shapes.Profile(call.Data, user) });
        }

        /// <summary>
        /// Checks the identity's current password and that the new one is given twice alike, then keeps the new one;
        /// a pending temporary-password confirmation of the user is done with it. The first fault is refused under "user".
        /// </summary>
        static Reply ChangePassword(Call call)
        {
            var identity = call.Data.Find("identities", call.Session.IdentityId);
            var current = (string)call.Value("user", "current_password");
            var password = (string)call.Value("user", "password");
            if (string.IsNullOrEmpty(current))
                return UserErrors("current_password", "blank", "Current password can't be blank.");
            if (current != (string)identity["password"])
                return UserErrors("current_password", "invalid", "Current password is not correct.");
            if (string.IsNullOrEmpty(password))
                return UserErrors("password", "blank", "Password can't be blank.");
            if (password != (string)call.Value("user", "password_confirmation"))
                return UserErrors("password_confirmation", "confirmation", "Password confirmation doesn't match.");

            identity["password"] = password;
            Confirm(call, "temporary_password_whilst_active");
            return Reply.Ok(new JsonObject { ["user"] = new JsonObject() });
        }

        /// <summary>
        /// Keeps the member's answers to a questionnaire {benchmark: {date, user_id, set_id, benchmark_values}} in
        /// "benchmarks"; answers for another user, or for a norm not of the set, are refused.
        /// </summary>
        static Reply CreateBenchmark(Call call)
        {
            if (call.Json["benchmark"] is not JsonObject benchmark)
                return Reply.Error(422, "Benchmark can't be blank.", "benchmark", "blank");
            if ((long?)benchmark["user_id"] != call.Session.UserId)
                return Reply.Error(403, "Answers can only be given for yourself.", "user_id", "invalid");
            var setId = (long?)benchmark["set_id"];
            var norms = call.Data.All("confirmations").Select(x => x["norm_set"] as JsonObject)
                .FirstOrDefault(x => x != null && (long?)x["id"] == setId)?["norms"] as JsonArray;
            if (norms == null)
                return Reply.Error(422, "No such questionnaire.", "set_id", "invalid");
            var normIds = norms.Select(x => (long?)x?["id"]).ToList();
            var values = benchmark["benchmark_values"] as JsonArray ?? new JsonArray();
            if (values.Any(x => !normIds.Contains((long?)x?["norm_id"])))
                return Reply.Error(422, "An answer is not for a question of this questionnaire.", "norm_id", "invalid");

            var stored = (JsonObject)Nodes.Copy(benchmark);
            stored["id"] = SettingsApi.NextId(call.Data, "benchmarks");
            call.Data.Root["benchmarks"] ??= new JsonArray();
            call.Data.Root["benchmarks"].AsArray().Add(stored);
            return Reply.Ok(new JsonObject { ["benchmark"] = Nodes.Copy(stored) });
        }

        /// <summary>The user's confirmations of this type are done (their page made the change they ask for).</summary>
        static void Confirm(Call call, string actualType)
        {
            foreach (var confirmation in call.Data.All("confirmations").Where(x => (long?)x["user_id"] == call.Session.UserId
                && (string)x["actual_confirmation_type"] == actualType))
                confirmation["confirmed"] = true;
        }

        /// <summary>A refusal (422) with one error on a field, under "user" as the app's forms read it, and at the top.</summary>
        public static Reply UserErrors(string on, string type, string message)
        {
            var reply = Reply.Error(422, message, on, type);
            reply.Body["user"] = new JsonObject { ["errors"] = Nodes.Copy(reply.Body["errors"]) };
            return reply;
        }
    }
}
