// Part of the stand-in for the club's server: the club's instructors (trainers), its services (group classes
// and 1-to-1) and the services each instructor gives at a location (trainer activities).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/users/trainers, /services/services (index, show) and /services/trainer_activities.</summary>
    public static class TrainersApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/users/trainers.json", true, Trainers);
            routes.Get("/users/trainers/{id}.json", true, Trainer);
            routes.Get("/services/services.json", true, Services);
            routes.Get("/services/services/{id:long}.json", true, Service);
            routes.Get("/services/trainer_activities.json", true, TrainerActivities);
        }

        #region Shapes

        /// <summary>Serialize.Trainer.Index</summary>
        public static JsonObject TrainerIndex(JsonObject trainer)
        {
            var result = Nodes.Pick(trainer, "id");
            result["name"] = Shapes.Name(trainer);
            result["initials"] = $"{((string)trainer["first_name"] ?? " ")[0]}{((string)trainer["last_name"] ?? " ")[0]}".Trim();
            result["image"] = Nodes.Copy(trainer["image_url"]);
            return result;
        }

        /// <summary>Serialize.Trainer.Show</summary>
        static JsonObject TrainerShow(JsonObject trainer)
        {
            var result = TrainerIndex(trainer);
            result.Remove("initials");
            result["first_name"] = Nodes.Copy(trainer["first_name"]);
            result["bio"] = Nodes.Copy(trainer["bio"]);
            result["qualifications"] = Nodes.Copy(trainer["qualifications"]);
            result["cover_photo"] = Nodes.Copy(trainer["cover_photo_url"]);
            return result;
        }

        /// <summary>Serialize.Service.Index; the duration as hours and the minutes beyond them.</summary>
        public static JsonObject ServiceIndex(JsonObject service)
        {
            var result = Nodes.Pick(service, "id", "service_title", "short_name", "group_size");
            var minutes = (long?)service["duration_in_minutes"] ?? 0;
            result["duration_in_hours"] = minutes / 60;
            result["duration_in_minutes"] = minutes % 60;
            return result;
        }

        /// <summary>Serialize.Service.Show, starred for the signed-in user.</summary>
        static JsonObject ServiceShow(Call call, JsonObject service)
        {
            var result = ServiceIndex(service);
            result.Remove("short_name");
            foreach (var name in new[] { "declaration", "service_image_url", "video_url" })
                result[name] = Nodes.Copy(service[name]);
            result["starred"] = Starred(call, "service", (long)service["id"]);
            return result;
        }

        /// <summary>Serialize.TrainerActivity.Index</summary>
        public static JsonObject TrainerActivity(ClubData data, JsonObject activity)
        {
            var location = data.Find("locations", (long?)activity["location_id"]);
            return new JsonObject
            {
                ["id"] = (long)activity["id"],
                ["service"] = ServiceIndex(data.Find("services", (long?)activity["service_id"])),
                ["trainer"] = TrainerIndex(data.Find("trainers", (long?)activity["trainer_id"])),
                ["location"] = location == null ? null : Nodes.Pick(location, "id", "name", "short_code", "region_id", "parent_id", "hidden", "tag_ids")
            };
        }

        #endregion

        /// <summary>Whether the user starred the item.</summary>
        static bool Starred(Call call, string type, long id) => ScheduleApi.Starred(call.Data, call.Session.UserId, type).Contains(id);

        static bool Matches(string text, JsonNode fulltext) =>
            string.IsNullOrWhiteSpace((string)fulltext) || (text ?? "").Contains(((string)fulltext).Trim(), StringComparison.OrdinalIgnoreCase);

        static IEnumerable<JsonObject> ClubItems(Call call, string resource) =>
            call.Data.All(resource).Where(x => (long?)x["club_id"] == (long?)call.Club["id"]);

        /// <summary>The activities of the club's enabled trainers.</summary>
        public static IEnumerable<JsonObject> Activities(Call call) =>
            call.Data.All("trainer_activities").Where(x => call.Data.Find("trainers", (long?)x["trainer_id"]) is JsonObject t
                && (long?)t["club_id"] == (long?)call.Club["id"] && (bool?)t["disabled"] != true);

        /// <summary>
        /// The club's trainers filtered by unified_filters: fulltext (name), location_ids (a location of their
        /// classes or 1-to-1 services), trainer_activity_location_ids (a location of their 1-to-1 services), disabled, service_category_id
        /// (categories of the services of their classes and 1-to-1s) and tag_ids.
        /// </summary>
        static Reply Trainers(Call call)
        {
            var data = call.Data;
            var locationId = (long?)call.Value("unified_filters", "location_ids");
            var activityLocationId = (long?)call.Value("unified_filters", "trainer_activity_location_ids");
            var disabled = (bool?)call.Value("unified_filters", "disabled");
            var categoryIds = Nodes.Ids(call.Value("unified_filters", "service_category_id")).ToList();
            var tagIds = Nodes.Ids(call.Value("unified_filters", "tag_ids")).ToList();

            var trainers = ClubItems(call, "trainers").Where(x =>
            {
                var id = (long)x["id"];
                var activities = data.All("trainer_activities").Where(a => (long?)a["trainer_id"] == id).ToList();
                var classes = data.All("timetable").Where(c => (long?)c["trainer_id"] == id && (bool?)c["individual"] != true).ToList();
                var serviceIds = classes.Concat(activities).Select(c => (long?)c["service_id"] ?? -1);
                return Matches(Shapes.Name(x), call.Value("unified_filters", "fulltext"))
                    && (locationId == null || classes.Concat(activities).Any(c => (long?)c["location_id"] == locationId))
                    && (activityLocationId == null || activities.Any(a => (long?)a["location_id"] == activityLocationId))
                    && (disabled == null || ((bool?)x["disabled"] ?? false) == disabled)
                    && (categoryIds.Count == 0 || serviceIds.Any(s => categoryIds.Contains((long?)data.Find("services", s)?["service_category_id"] ?? -1)))
                    && (tagIds.Count == 0 || Nodes.Ids(x["tag_ids"]).Intersect(tagIds).Any());
            });
            return Reply.Ok(new JsonObject { ["trainers"] = new JsonArray(trainers.Select(x => (JsonNode)TrainerIndex(x)).ToArray()) });
        }

        static Reply Trainer(Call call)
        {
            var trainer = long.TryParse((string)call.Context.Request.RouteValues["id"], out var id)
                ? ClubItems(call, "trainers").FirstOrDefault(x => (long)x["id"] == id) : null;
            return trainer == null
                ? Reply.Error(404, "No such trainer.", "trainer", "not_found")
                : Reply.Ok(new JsonObject { ["trainer"] = TrainerShow(trainer) });
        }

        /// <summary>
        /// The club's services filtered by unified_filters: starred, activity_category_id, service_category_id,
        /// fulltext (title) and location_id (of its
        /// classes on the timetable or of its 1-to-1s); sorted by title when unified_sorting.name.
        /// </summary>
        static Reply Services(Call call)
        {
            var starred = (bool?)call.Value("unified_filters", "starred");
            var activityCategoryId = (long?)call.Value("unified_filters", "activity_category_id");
            var categoryId = (long?)call.Value("unified_filters", "service_category_id");
            var locationId = (long?)call.Value("unified_filters", "location_id");

            var services = ClubItems(call, "services").Where(x =>
                (starred != true || Starred(call, "service", (long)x["id"])) &&
                (activityCategoryId == null || (long?)x["activity_category_id"] == activityCategoryId) &&
                (categoryId == null || (long?)x["service_category_id"] == categoryId) &&
                Matches((string)x["service_title"], call.Value("unified_filters", "fulltext")) &&
                (locationId == null || call.Data.All("timetable").Concat(call.Data.All("trainer_activities"))
                    .Any(c => (long?)c["service_id"] == (long)x["id"] && (long?)c["location_id"] == locationId)));
            if ((bool?)call.Value("unified_sorting", "name") == true)
                services = services.OrderBy(x => (string)x["service_title"]);
            return Reply.Ok(new JsonObject { ["services"] = new JsonArray(services.Select(x => (JsonNode)ServiceIndex(x)).ToArray()) });
        }

        static Reply Service(Call call)
        {
            var service = ClubItems(call, "services").FirstOrDefault(x => (long)x["id"] == call.RouteId());
            return service == null
                ? Reply.Error(404, "No such service.", "service", "not_found")
                : Reply.Ok(new JsonObject { ["service"] = ServiceShow(call, service) });
        }

        /// <summary>
        /// The 1-to-1 services the club's enabled trainers give, filtered by unified_filters: trainer_id,
        /// location_id, service_category_id and starred (the service); only bookable ones unless
        /// include_non_bookable=true is in the query.
        /// </summary>
        static Reply TrainerActivities(Call call)
        {
            var data = call.Data;
            var trainerId = (long?)call.Value("unified_filters", "trainer_id");
            var locationId = (long?)call.Value("unified_filters", "location_id");
            var categoryId = (long?)call.Value("unified_filters", "service_category_id");
            var starred = (bool?)call.Value("unified_filters", "starred");
            var nonBookable = call.Context.Request.Query["include_non_bookable"] == "true";

            var activities = Activities(call).Where(x =>
                (nonBookable || (bool?)x["bookable"] != false) &&
                (trainerId == null || (long?)x["trainer_id"] == trainerId) &&
                (locationId == null || (long?)x["location_id"] == locationId) &&
                (categoryId == null || (long?)data.Find("services", (long?)x["service_id"])?["service_category_id"] == categoryId) &&
                (starred != true || Starred(call, "service", (long)x["service_id"])));
            return Reply.Ok(new JsonObject { ["trainer_activities"] = new JsonArray(activities.Select(x => (JsonNode)TrainerActivity(data, x)).ToArray()) });
        }
    }
}
