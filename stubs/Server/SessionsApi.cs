// Part of the stand-in for the club's server: sign-in, account switch, sign-out and password reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/sessions: checks an identity's email and password (or its token), opens a session on one of its users.</summary>
    public static class SessionsApi
    {
        public static void Map(Routes routes)
        {
            routes.Post("/sessions/auth.json", false, Auth);
            routes.Put("/sessions/switch_account.json", true, SwitchAccount);
            routes.Delete("/sessions.json", false, Destroy);
            routes.Put("/sessions/restore_password.json", false, RestorePassword);
        }

        /// <summary>
        /// Email and password open a new session on the identity's user of club_id (else its first); a known
        /// brasalia_token answers for its open session. Only users whose type is among the roles count.
        /// </summary>
        static Reply Auth(Call call)
        {
            var data = call.Data;
            var roles = (call.Json["roles"] as JsonArray)?.Select(x => (string)x).ToList();
            var token = (string)call.Json["brasalia_token"];
            Session session = null;
            JsonObject identity;

            if (!string.IsNullOrEmpty(token))
            {
                if (!data.Sessions.TryGetValue(token, out session))
                    return Reply.Error(401, "The token is not valid.", "brasalia_token", "invalid");
                identity = data.Find("identities", session.IdentityId);
                roles = roles ?? session.Roles;
            }
            else
            {
                var email = ((string)call.Json["email"])?.Trim();
                var password = (string)call.Json["password"];
                identity = data.All("identities").FirstOrDefault(x => string.Equals((string)x["email"], email, StringComparison.OrdinalIgnoreCase));
                if (identity == null || string.IsNullOrEmpty(password) || (string)identity["password"] != password)
                    return Reply.Error(401, "Invalid email or password.", "password", "invalid");
            }

            var users = UsersOf(data, identity, roles);
            if (users.Count == 0)
                return Reply.Error(401, "No account of these roles.", "roles", "invalid");

            var clubId = (long?)call.Json["club_id"];
            var user = users.FirstOrDefault(x => clubId != null && (long?)x["club_id"] == clubId);
            if (session == null)
            {
                session = new Session
                {
                    Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant(),
                    IdentityId = (long)identity["id"],
                    UserId = (long)(user ?? users[0])["id"],
                    Roles = roles
                };
                data.Sessions[session.Token] = session;
            }
            else if (user != null)
                session.UserId = (long)user["id"];

            return Opened(data, session, users);
        }

        /// <summary>Moves the session to another user of its identity.</summary>
        static Reply SwitchAccount(Call call)
        {
            var users = UsersOf(call.Data, call.Data.Find("identities", call.Session.IdentityId), call.Session.Roles);
            var userId = (long?)call.Json["user_id"];
            var user = users.FirstOrDefault(x => (long?)x["id"] == userId);
            if (user == null)
                return Reply.Error(403, "This account can't be opened from this sign-in.", "user_id", "invalid");

            call.Session.UserId = (long)user["id"];
            return Opened(call.Data, call.Session, users);
        }

        /// <summary>Ends the request's session, if it has one.</summary>
        static Reply Destroy(Call call)
        {
            if (call.Session != null)
                call.Data.Sessions.Remove(call.Session.Token);
            var reply = Reply.Ok();
            reply.SetCookie = $"{ClubServer.SessionCookie}=; path=/; expires=Thu, 01 Jan 1970 00:00:00 GMT";
            return reply;
        }

        /// <summary>Sends a reset to a known email (recorded in PasswordResets); an unknown one is refused.</summary>
        static Reply RestorePassword(Call call)
        {
            var email = ((string)call.Value("user", "email"))?.Trim();
            if (string.IsNullOrEmpty(email))
                return Reply.Error(422, "Email can't be blank.", "email", "blank");

            var identity = call.Data.All("identities").FirstOrDefault(x => string.Equals((string)x["email"], email, StringComparison.OrdinalIgnoreCase));
            if (identity == null)
                return Reply.Error(422, "No member has this email.", "email", "invalid");

            call.Data.PasswordResets.Add((string)identity["email"]);
            return Reply.Ok();
        }

        static Reply Opened(ClubData data, Session session, List<JsonObject> users)
        {
            var reply = Reply.Ok(Shapes.Auth(data, session, users));
            reply.SetCookie = $"{ClubServer.SessionCookie}={session.Token}; path=/";
            return reply;
        }

        /// <summary>The identity's users, those of a type among the roles when roles are given.</summary>
        static List<JsonObject> UsersOf(ClubData data, JsonObject identity, List<string> roles)
        {
            return Nodes.Ids(identity?["user_ids"]).Select(id => data.Find("users", id))
                .Where(x => x != null && (roles == null || roles.Count == 0 || roles.Contains((string)x["type"])))
                .ToList();
        }
    }
}
