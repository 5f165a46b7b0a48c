// Part of the stand-in for the club's server: the app's version check and its usage stats.
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>Version check (the newest version of the app per platform) and /stats ticks, recorded.</summary>
    public static class AppApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/versions/check.json", false, CheckVersion);
            foreach (var method in new[] { "GET", "POST", "PUT" })
                foreach (var path in new[] { "/stats.json", "/stats/{**rest}" })
                    routes.Map(method, path, false, Stats);
        }

        /// <summary>The version and store URL for the request's platform ("iphoneos" counts as "ios").</summary>
        static Reply CheckVersion(Call call)
        {
            var platform = ((string)call.Json["platform"] ?? "android").ToLowerInvariant();
            if (platform == "iphoneos")
                platform = "ios";
            var version = call.Data.All("versions").FirstOrDefault(x => (string)x["platform"] == platform);
            if (version == null)
                return Reply.Error(404, $"No version for platform {platform}.", "platform", "invalid");
            return Reply.Ok(Nodes.Pick(version, "version", "url"));
        }

        static Reply Stats(Call call)
        {
            var tick = (JsonObject)Nodes.Copy(call.Json);
            tick["path"] = call.Context.Request.Path.Value;
            tick["user_id"] = call.Session?.UserId;
            call.Data.Stats.Add(tick);
            return Reply.Ok();
        }
    }
}
