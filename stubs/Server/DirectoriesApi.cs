// Part of the stand-in for the club's server: the club directory (the clubs of each region, their hours and contacts).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/directories: the club's directory entries, filtered by region and text, and one entry by id.</summary>
    public static class DirectoriesApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/directories.json", true, Index);
            routes.Get("/directories/{id}.json", true, Show);
        }

        /// <summary>
        /// Directories.Index: the club's entries in the regions of unified_filters.region_ids (sent as strings), whose
        /// title, address or description holds unified_filters.fulltext; sorted by title if asked.
        /// </summary>
        static Reply Index(Call call)
        {
            var clubId = (long?)call.Club?["id"];
            var regionIds = (call.Value("unified_filters", "region_ids") as JsonArray ?? new JsonArray())
                .Where(x => x != null).Select(x => long.Parse(x.ToString())).ToList();
            var text = ((string)call.Value("unified_filters", "fulltext"))?.Trim() ?? "";

            var directories = call.Data.All("directories").Where(x =>
                (long?)x["club_id"] == clubId &&
                (regionIds.Count == 0 || regionIds.Contains((long?)x["region_id"] ?? -1)) &&
                new[] { "title", "address", "description" }.Any(key => ((string)x[key] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)));
            if ((bool?)call.Value("unified_sorting", "name") == true)
                directories = directories.OrderBy(x => (string)x["title"], StringComparer.OrdinalIgnoreCase);

            return Reply.Ok(new JsonObject { ["directories"] = new JsonArray(directories.Select(x => (JsonNode)Directory(call.Data, x)).ToArray()) });
        }

        /// <summary>Directories.Show: one entry of the club.</summary>
        static Reply Show(Call call)
        {
            var directory = call.Data.Find("directories", call.RouteId());
            if (directory == null || (long?)directory["club_id"] != (long?)call.Club?["id"])
                return Reply.Error(404, "No such directory.", "id", "not_found");
            return Reply.Ok(new JsonObject { ["directory"] = Directory(call.Data, directory) });
        }

        /// <summary>Serialize.Directory.Show: the entry with its service category and its opening hours.</summary>
        static JsonObject Directory(ClubData data, JsonObject item)
        {
            var result = Nodes.Pick(item, "id", "title", "description", "image_url", "address", "phone_no", "lat", "lng",
                "location_id", "link_to_schedule_enabled", "link_to_pdf_enabled", "schedule_pdf_url");
            result["cover_image_urls"] = Nodes.Copy(item["cover_image_urls"]) ?? new JsonArray();
            result["service_category"] = Nodes.Copy(data.Find("service_categories", (long?)item["service_category_id"]));
            result["opening_hours"] = Nodes.Copy(item["opening_hours"]) ?? new JsonArray();
            return result;
        }
    }
}
