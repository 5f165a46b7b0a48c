// Part of the stand-in for the club's server: tags (every tag category, media's too), a member's stars
// ("stars": {user_id, starrable_type, starrable_id}), activity categories and the service categories list.
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/tags/tags, /tags/stars/touch, /services/activity_categories, /services/service_categories.</summary>
    public static class TagsApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/tags/tags.json", true, Tags);
            routes.Put("/tags/stars/touch.json", true, Touch);
            routes.Get("/services/activity_categories.json", true, ActivityCategories);
            routes.Get("/services/service_categories.json", true, ServiceCategories);
        }

        /// <summary>
        /// Tags filtered by unified_filters: entity_type (their category serves it), tag_categories (category
        /// names), announcement_category_id; sorted by name if asked.
        /// </summary>
        static Reply Tags(Call call)
        {
            var entity = (string)call.Value("unified_filters", "entity_type");
            var names = (call.Value("unified_filters", "tag_categories") as JsonArray)?.Select(x => ((string)x)?.ToLowerInvariant()).ToList();
            var announcementCategory = (long?)call.Value("unified_filters", "announcement_category_id");

            var tags = call.Data.All("tags").Where(x =>
                (entity == null || (x["tag_category"]?["tag_category_entities"] as JsonArray ?? new JsonArray()).Any(e => (string)e == entity)) &&
                (names == null || names.Count == 0 || (x["tag_category"]?["translations"] as JsonObject ?? new JsonObject())
                    .Any(t => names.Contains(((string)t.Value?["name"])?.ToLowerInvariant()))) &&
                (announcementCategory == null || Nodes.Ids(x["announcement_category_ids"]).Contains(announcementCategory.Value)));
            if ((bool?)call.Value("unified_sorting", "name") == true)
                tags = tags.OrderBy(x => (string)x["name"]);
            return Reply.Ok(new JsonObject { ["tags"] = new JsonArray(tags.Select(x => Nodes.Copy(x)).ToArray()) });
        }

        /// <summary>Stars or unstars {star: {starrable_type, starrable_id, starred}} for the member.</summary>
        static Reply Touch(Call call)
        {
            var star = call.Json["star"] as JsonObject;
            var type = (string)star?["starrable_type"];
            var id = (long?)star?["starrable_id"];
            if (type == null || id == null)
                return Reply.Error(422, "Star what?", "star", "blank");

            var stars = call.Data.Root["stars"] as JsonArray ?? (JsonArray)(call.Data.Root["stars"] = new JsonArray());
            var existing = stars.OfType<JsonObject>().FirstOrDefault(x =>
                (long?)x["user_id"] == call.Session.UserId && (string)x["starrable_type"] == type && (long?)x["starrable_id"] == id);
            var starred = (bool?)star["starred"] ?? true;
            if (starred && existing == null)
                stars.Add(new JsonObject { ["user_id"] = call.Session.UserId, ["starrable_type"] = type, ["starrable_id"] = id });
            else if (!starred && existing != null)
                stars.Remove(existing);
            return Reply.Ok(new JsonObject { ["star"] = new JsonObject { ["starrable_type"] = type, ["starrable_id"] = id, ["starred"] = starred } });
        }

        /// <summary>Activity categories, those with classes of unified_filters.service_category_id if given.</summary>
        static Reply ActivityCategories(Call call)
        {
            var category = (long?)call.Value("unified_filters", "service_category_id");
            var used = call.Data.All("timetable").Where(x => category == null || (long?)x["service_category_id"] == category)
                .Select(x => (long?)x["activity_category_id"]).ToHashSet();
            var list = call.Data.All("activity_categories").Where(x => category == null || used.Contains((long)x["id"]))
                .Select(x => Nodes.Copy(x)).ToArray();
            return Reply.Ok(new JsonObject { ["activity_categories"] = new JsonArray(list), ["count"] = list.Length });
        }

        /// <summary>Service categories, those shown in the member app if unified_filters.show_in_member_app.</summary>
        static Reply ServiceCategories(Call call)
        {
            var shown = (bool?)call.Value("unified_filters", "show_in_member_app");
            var list = call.Data.All("service_categories")
                .Where(x => shown == null || ((bool?)x["show_in_member_app"] ?? true) == shown)
                .Select(x => (JsonNode)Nodes.Pick(x, "id", "name", "name_in_member_app", "description", "logo_url", "video_url")).ToArray();
            return Reply.Ok(new JsonObject { ["service_categories"] = new JsonArray(list) });
        }
    }
}
