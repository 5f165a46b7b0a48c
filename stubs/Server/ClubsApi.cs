// Part of the stand-in for the club's server: the club's settings, app settings, locations, regions,
// product types and service colours.
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>The club-wide reads of the sync after sign-in; locations, regions and colours need no sign-in.</summary>
    public static class ClubsApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/clubs/settings.json", true, Settings);
            routes.Get("/clubs/mobile_applications/settings.json", true, MobileApplicationSettings);
            routes.Get("/shop/products/content_provider_product_types.json", true, ProductTypes);
            routes.Get("/clubs/locations.json", false, Locations);
            routes.Get("/clubs/regions.json", false, Regions);
            routes.Get("/services/services/colors.json", false, Colors);
        }

        /// <summary>Serialize.Club.Settings under "settings"; its id is the club's.</summary>
        static Reply Settings(Call call)
        {
            var settings = Nodes.Copy(call.Club["settings"]) as JsonObject ?? new JsonObject();
            settings["id"] = (long)call.Club["id"];
            settings["client_default_cover_wall_url"] = call.Absolute((string)settings["client_default_cover_wall_url"]);
            return Reply.Ok(new JsonObject { ["settings"] = settings });
        }

        /// <summary>The club app's sections, menu and home buttons, with their service categories filled in.</summary>
        static Reply MobileApplicationSettings(Call call)
        {
            var data = call.Data;
            var settings = Nodes.Copy(call.Club["mobile_application"]) as JsonObject ?? new JsonObject();
            foreach (var section in (settings["sections"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                section["service_categories"] = Shapes.ServiceCategories(data, section["service_category_ids"]);
                section.Remove("service_category_ids");
            }
            foreach (var key in new[] { "buttons", "custom_buttons" })
                foreach (var button in (settings[key] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    button["service_category"] = Nodes.Copy(data.Find("service_categories", (long?)button["service_category_id"]));
                    button.Remove("service_category_id");
                }
            return Reply.Ok(settings);
        }

        static Reply ProductTypes(Call call)
        {
            return Reply.Ok(new JsonObject { ["product_types"] = Nodes.Copy(call.Club["product_types"]) ?? new JsonArray() });
        }

        /// <summary>The club's locations, filtered by unified_filters (hidden, tag_ids, ids, region_ids), sorted by name if asked.</summary>
        static Reply Locations(Call call)
        {
            var clubId = (long?)call.Club?["id"];
            var hidden = (bool?)call.Value("unified_filters", "hidden");
            var tagIds = Nodes.Ids(call.Value("unified_filters", "tag_ids")).ToList();
            var ids = Nodes.Ids(call.Value("unified_filters", "ids")).ToList();
            var regionIds = Nodes.Ids(call.Value("unified_filters", "region_ids")).ToList();

            var locations = call.Data.All("locations").Where(x =>
                (long?)x["club_id"] == clubId &&
                (hidden == null || ((bool?)x["hidden"] ?? false) == hidden) &&
                (tagIds.Count == 0 || Nodes.Ids(x["tag_ids"]).Intersect(tagIds).Any()) &&
                (ids.Count == 0 || ids.Contains((long)x["id"])) &&
                (regionIds.Count == 0 || regionIds.Contains((long?)x["region_id"] ?? -1)));
            if ((bool?)call.Value("unified_sorting", "name") == true)
                locations = locations.OrderBy(x => (string)x["name"]);

            var list = locations.Select(x =>
            {
                var location = Nodes.Pick(x, "id", "name", "short_code", "region_id", "parent_id", "hidden", "tag_ids");
                location["directory_is_enabled"] = (bool?)x["directory_is_enabled"] ?? false;
                return (JsonNode)location;
            }).ToArray();
            return Reply.Ok(new JsonObject { ["locations"] = new JsonArray(list), ["count"] = list.Length });
        }

        /// <summary>The regions that hold a location of the club, filtered by unified_filters.disabled.</summary>
        static Reply Regions(Call call)
        {
            var clubId = (long?)call.Club?["id"];
            var disabled = (bool?)call.Value("unified_filters", "disabled");
            var used = call.Data.All("locations").Where(x => (long?)x["club_id"] == clubId).Select(x => (long?)x["region_id"]).ToHashSet();

            var list = call.Data.All("regions")
                .Where(x => used.Contains((long)x["id"]) && (disabled == null || ((bool?)x["disabled"] ?? false) == disabled))
                .Select(x => Nodes.Copy(x)).ToArray();
            return Reply.Ok(new JsonObject { ["regions"] = new JsonArray(list) });
        }

        /// <summary>Colours of activity categories, service categories and tags.</summary>
        static Reply Colors(Call call)
        {
            return Reply.Ok(new JsonObject { ["colors"] = new JsonArray(call.Data.All("colors").Select(x => Nodes.Copy(x)).ToArray()) });
        }
    }
}
