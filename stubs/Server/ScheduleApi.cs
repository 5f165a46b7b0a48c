// Part of the stand-in for the club's server: the timetable's classes (occurrences) and the members' bookings.
//
// data.json's "timetable" holds the classes: weekly ones ("days": ISO weekdays 1-7, "time" in club time) and
// one-off ones ("day": days from the server's start, or "date": "yyyy-MM-dd"). Each item carries its service
// ("services": service_id; its own title, description, service_category_id, activity_category_id, tag_ids,
// group_size), trainer_id ("trainers"), location_id and sub_location_name, duration_in_minutes, "booked" and "waiting"
// (other members already in), room_id (a room map in "rooms") with "taken_spot_ids", livestream_url/origin/
// youtube_id, individual. A class's id is the item's id * 100000 + its day number (days since 2020-01-01).
// "bookings" holds the members' places: {occurrence_id (or timetable_id and day), user_id, state: joined,
// waiting or requested, room_map_spot_id, client_service_package_id}. A join takes one credit of a
// client_service_packages item of the member that covers the service; a cancel gives it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/schedule/occurrences: the timetable filtered, one class, and the booking actions on it.</summary>
    public static class ScheduleApi
    {
        static readonly DateTime Epoch = new DateTime(2020, 1, 1);

        public static void Map(Routes routes)
        {
            routes.Get("/schedule/occurrences.json", true, Index);
            routes.Get("/schedule/occurrences/{id}.json", true, call => Show(call, Occurrence(call)));
            routes.Get("/schedule/occurrences/{id}/room_map.json", true, RoomMap);
            routes.Put("/schedule/occurrences/{id}/join.json", true, call => Join(call, true));
            routes.Post("/schedule/occurrences/{id}/precheck.json", true, call => Join(call, false));
            routes.Put("/schedule/occurrences/{id}/wait.json", true, Wait);
            foreach (var action in new[] { "cancel", "late_cancel", "leave", "decline" })
                routes.Delete($"/schedule/occurrences/{{id}}/{action}.json", true, call => Remove(call, action));
        }

        #region Classes

        /// <summary>One class of the timetable on one day.</summary>
        public class Class
        {
            public long Id;
            public JsonObject Item;
            public DateTime OccursAt;
            public DateTime Ends => OccursAt.AddMinutes(Minutes);
            public long Minutes => (long?)Item["duration_in_minutes"] ?? 60;
        }

        /// <summary>The classes between two UTC times, in order of start.</summary>
        public static IEnumerable<Class> Classes(ClubData data, DateTime since, DateTime till)
        {
            var zone = Zone(data);
            var from = TimeZoneInfo.ConvertTimeFromUtc(since, zone).Date.AddDays(-1);
            var to = TimeZoneInfo.ConvertTimeFromUtc(till, zone).Date;
            var list = new List<Class>();
            foreach (var item in data.All("timetable"))
                for (var day = from; day <= to; day = day.AddDays(1))
                    if (Runs(data, item, day))
                    {
                        var found = Make(data, item, day, zone);
                        if (found.OccursAt >= since && found.OccursAt <= till)
                            list.Add(found);
                    }
            return list.OrderBy(x => x.OccursAt).ThenBy(x => x.Id);
        }

        /// <summary>The class of this id, or null.</summary>
        public static Class Find(ClubData data, long id)
        {
            var item = data.Find("timetable", id / 100000);
            var day = Epoch.AddDays(id % 100000);
            return item != null && Runs(data, item, day) ? Make(data, item, day, Zone(data)) : null;
        }

        static bool Runs(ClubData data, JsonObject item, DateTime day)
        {
            if (item["days"] is JsonArray days)
                return Nodes.Ids(days).Contains(day.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)day.DayOfWeek);
            return OneOffDate(data, item) == day;
        }

        static DateTime? OneOffDate(ClubData data, JsonObject item)
        {
            if (item["date"] != null)
                return DateTime.ParseExact((string)item["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            return item["day"] != null ? Today(data).AddDays((int)item["day"]) : null;
        }

        static Class Make(ClubData data, JsonObject item, DateTime day, TimeZoneInfo zone)
        {
            var time = TimeSpan.ParseExact((string)item["time"] ?? "00:00", "hh\\:mm", CultureInfo.InvariantCulture);
            var local = DateTime.SpecifyKind(day.Date + time, DateTimeKind.Unspecified);
            return new Class
            {
                Id = (long)item["id"] * 100000 + (long)(day.Date - Epoch).TotalDays,
                Item = item,
                OccursAt = TimeZoneInfo.ConvertTimeToUtc(local, zone)
            };
        }

        public static TimeZoneInfo Zone(ClubData data)
        {
            var name = (string)data.All("clubs").FirstOrDefault()?["time_zone"];
            try { return name == null ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(name); }
            catch (TimeZoneNotFoundException) { return TimeZoneInfo.Utc; }
        }

        /// <summary>The club's date today; days in the data count from it.</summary>
        static DateTime Today(ClubData data) => TimeZoneInfo.ConvertTimeFromUtc(data.StartedAt, Zone(data)).Date;

        #endregion

        #region Bookings

        /// <summary>The bookings; those given by timetable_id and day get the id of their class first.</summary>
        public static List<JsonObject> Bookings(ClubData data)
        {
            foreach (var booking in data.All("bookings").Where(x => x["occurrence_id"] == null))
            {
                var day = Today(data).AddDays((int?)booking["day"] ?? 0);
                booking["occurrence_id"] = (long)booking["timetable_id"] * 100000 + (long)(day - Epoch).TotalDays;
            }
            return data.All("bookings").ToList();
        }

        static JsonObject BookingOf(ClubData data, long occurrenceId, long userId) =>
            Bookings(data).FirstOrDefault(x => (long)x["occurrence_id"] == occurrenceId && (long?)x["user_id"] == userId);

        static int Joined(ClubData data, Class found) =>
            ((int?)found.Item["booked"] ?? 0) + Bookings(data).Count(x => (long)x["occurrence_id"] == found.Id && (string)x["state"] == "joined");

        static List<JsonObject> WaitList(ClubData data, Class found) =>
            Bookings(data).Where(x => (long)x["occurrence_id"] == found.Id && (string)x["state"] == "waiting").ToList();

        static bool IsFull(ClubData data, Class found) => Joined(data, found) >= ((int?)found.Item["group_size"] ?? int.MaxValue);

        /// <summary>Hours before the start within which a cancel is late (the club's late_cancel_hours, else 12).</summary>
        static double LateHours(Call call) => call.Club?["settings"]?["late_cancel_hours"] is JsonNode hours
            ? double.Parse(hours.ToJsonString(), CultureInfo.InvariantCulture) : 12;

        /// <summary>What the member may do with the class now.</summary>
        static List<string> Actions(Call call, Class found, JsonObject booking)
        {
            if (found.OccursAt <= DateTime.UtcNow)
                return new List<string>();
            switch ((string)booking?["state"])
            {
                case "joined":
                    return new List<string> { found.OccursAt - DateTime.UtcNow < TimeSpan.FromHours(LateHours(call)) ? "late_cancel" : "cancel" };
                case "waiting":
                    return new List<string> { "leave" };
                case "requested":
                    return new List<string> { "join", "decline" };
                default:
                    // A full class offers join too: the app answers the full class's error with a wait.
                    return new List<string> { "join" };
            }
        }

        /// <summary>The member's active package that covers the service and has a credit left.</summary>
        public static JsonObject PackageFor(ClubData data, long userId, long serviceId, DateTime at)
        {
            return data.All("client_service_packages").FirstOrDefault(x =>
                (long?)x["user_id"] == userId && (bool?)x["paused"] != true && (bool?)x["refunded"] != true &&
                Nodes.Ids(x["service_ids"]).Contains(serviceId) &&
                ((long?)x["credits_used"] ?? 0) < ((long?)x["credits_total"] ?? 0) &&
                (x["valid_until"] == null || DateTime.Parse((string)x["valid_until"], CultureInfo.InvariantCulture).Date >= at.Date));
        }

        #endregion

        #region Endpoints

        /// <summary>
        /// The classes of unified_filters (since, till, service_id, trainer_id, activity_category_id,
        /// service_category_id, location_id, service_tag_ids: one of each tag category asked, client_id: booked by
        /// that client, individual, starred: services the member starred), paged by limit, as client_id sees them.
        /// </summary>
        static Reply Index(Call call)
        {
            var data = call.Data;
            var client = Client(call);
            if (client == null)
                return Reply.Error(403, "Not your linked client.", "client_id", "invalid");
            var f = call.Json["unified_filters"] as JsonObject ?? new JsonObject();
            var since = (DateTime?)f["since"] ?? DateTime.UtcNow.AddDays(-30);
            var till = (DateTime?)f["till"] ?? since.AddDays(30);
            var trainers = Nodes.Ids(f["trainer_id"]).ToList();
            var categories = Nodes.Ids(f["service_category_id"]).ToList();
            var locations = Nodes.Ids(f["location_id"]).ToList();
            var tagGroups = Nodes.Ids(f["service_tag_ids"]).GroupBy(id => (long?)data.Find("tags", id)?["tag_category"]?["id"]).ToList();
            var bookedBy = (long?)f["client_id"];
            var starred = Starred(data, call.Session.UserId, "service");

            var list = Classes(data, since.ToUniversalTime(), till.ToUniversalTime()).Where(x =>
                (f["service_id"] == null || (long?)x.Item["service_id"] == (long)f["service_id"]) &&
                (trainers.Count == 0 || trainers.Contains((long?)x.Item["trainer_id"] ?? -1)) &&
                (f["activity_category_id"] == null || (long?)x.Item["activity_category_id"] == (long)f["activity_category_id"]) &&
                (categories.Count == 0 || categories.Contains((long?)x.Item["service_category_id"] ?? -1)) &&
                (locations.Count == 0 || locations.Contains((long?)x.Item["location_id"] ?? -1)) &&
                tagGroups.All(g => Nodes.Ids(x.Item["tag_ids"]).Intersect(g).Any()) &&
                (bookedBy == null || BookingOf(data, x.Id, bookedBy.Value) != null) &&
                (f["individual"] == null || ((bool?)x.Item["individual"] ?? false) == (bool)f["individual"]) &&
                ((bool?)f["starred"] != true || starred.Contains((long?)x.Item["service_id"] ?? -1))).ToList();

            var paged = call.Page(list);
            return Reply.Ok(new JsonObject
            {
                ["occurrences"] = new JsonArray(paged.Select(x => (JsonNode)Shape(call, x, (long)client["id"], false)).ToArray()),
                ["count"] = list.Count
            });
        }

        static Reply Show(Call call, Class found)
        {
            var client = Client(call);
            if (found == null || client == null)
                return Reply.Error(404, "No such class.", "id", "invalid");
            return Reply.Ok(new JsonObject { ["occurrence"] = Shape(call, found, (long)client["id"], true) });
        }

        /// <summary>Joins (or, without booking, checks a join): the class must be open, not clashing, not full and covered by a credit; a room map class needs a free spot.</summary>
        static Reply Join(Call call, bool book) => OnClass(call, (found, userId) =>
        {
            var data = call.Data;
            var booking = BookingOf(data, found.Id, userId);
            var spotId = (long?)call.Json["room_map_spot_id"];

            string error = null;
            if (found.OccursAt <= DateTime.UtcNow)
                error = "occurrence_booking_after_occurrence_started_time_passed";
            else if (booking != null && (string)booking["state"] != "requested")
                error = "occurrence_booking_client_already_booked";
            else if (Bookings(data).Any(x => (long?)x["user_id"] == userId && (string)x["state"] == "joined" &&
                         Find(data, (long)x["occurrence_id"]) is Class other && other.OccursAt < found.Ends && found.OccursAt < other.Ends))
                error = "occurrence_booking_schedule_violated_from_other_booking";
            else if (IsFull(data, found))
                error = "occurrence_attendees_count_violated";
            else if (PackageFor(data, userId, (long?)found.Item["service_id"] ?? 0, found.OccursAt) == null)
                error = "INSUFFICIENT_CREDIT";
            else if (book && found.Item["room_id"] != null && (spotId == null || !FreeSpots(data, found).Contains(spotId.Value)))
                error = "occurrence_booking_spot_unavailable";
            if (error != null)
                return Failed(call, found, userId, error);
            if (!book)
                return Show(call, found);

            var package = PackageFor(data, userId, (long?)found.Item["service_id"] ?? 0, found.OccursAt);
            package["credits_used"] = ((long?)package["credits_used"] ?? 0) + 1;
            if (booking == null)
            {
                booking = new JsonObject { ["occurrence_id"] = found.Id, ["user_id"] = userId };
                data.Root["bookings"] = data.Root["bookings"] ?? new JsonArray();
                data.Root["bookings"].AsArray().Add(booking);
            }
            booking["state"] = "joined";
            booking["room_map_spot_id"] = spotId;
            booking["client_service_package_id"] = Nodes.Copy(package["id"]);
            return Show(call, found);
        });

        /// <summary>Puts the member on a full class's wait list, at its end.</summary>
        static Reply Wait(Call call) => OnClass(call, (found, userId) =>
        {
            var data = call.Data;
            var booking = BookingOf(data, found.Id, userId);
            if (found.OccursAt <= DateTime.UtcNow)
                return Failed(call, found, userId, "occurrence_booking_after_occurrence_started_time_passed");
            if (booking != null && (string)booking["state"] != "requested")
                return Failed(call, found, userId, "occurrence_booking_client_already_booked");
            if (!IsFull(data, found))
                return Failed(call, found, userId, "occurrence_booking_waitlist_is_not_enabled");

            if (booking != null)
                data.Root["bookings"].AsArray().Remove(booking);
            data.Root["bookings"] = data.Root["bookings"] ?? new JsonArray();
            data.Root["bookings"].AsArray().Add(new JsonObject { ["occurrence_id"] = found.Id, ["user_id"] = userId, ["state"] = "waiting" });
            return Show(call, found);
        });

        /// <summary>
        /// cancel (a joined place, in time: the credit comes back), late_cancel (a joined place within the late
        /// hours: the credit is kept), leave (the wait list), decline (an invitation). A place freed goes to the
        /// first on the wait list.
        /// </summary>
        static Reply Remove(Call call, string action) => OnClass(call, (found, userId) =>
        {
            var data = call.Data;
            var booking = BookingOf(data, found.Id, userId);
            if (booking == null)
                return Failed(call, found, userId, "occurrence_cancelling_already_cancelled");
            if (!Actions(call, found, booking).Contains(action))
                return Failed(call, found, userId, "unknown_error");

            data.Root["bookings"].AsArray().Remove(booking);
            if (action == "cancel" && data.Find("client_service_packages", (long?)booking["client_service_package_id"]) is JsonObject package)
                package["credits_used"] = Math.Max(0, ((long?)package["credits_used"] ?? 0) - 1);
            if ((string)booking["state"] == "joined" && WaitList(data, found).FirstOrDefault() is JsonObject next &&
                PackageFor(data, (long)next["user_id"], (long?)found.Item["service_id"] ?? 0, found.OccursAt) is JsonObject credit)
            {
                credit["credits_used"] = ((long?)credit["credits_used"] ?? 0) + 1;
                next["state"] = "joined";
                next["client_service_package_id"] = Nodes.Copy(credit["id"]);
            }
            return Show(call, found);
        });

        /// <summary>The class's room map: its layout, spots and the spots taken.</summary>
        static Reply RoomMap(Call call)
        {
            var found = Occurrence(call);
            var room = found == null ? null : call.Data.Find("rooms", (long?)found.Item["room_id"]);
            if (room == null)
                return Reply.Error(404, "This class has no room map.", "id", "invalid");
            var free = FreeSpots(call.Data, found);
            var taken = Nodes.Copy(room["spots"]).AsArray().OfType<JsonObject>().Where(x => !free.Contains((long)x["id"]))
                .Select(x => (JsonNode)new JsonObject { ["id"] = (long)x["id"], ["room_map_spot"] = Nodes.Copy(x) }).ToArray();
            return Reply.Ok(new JsonObject
            {
                ["occurrence"] = new JsonObject
                {
                    ["id"] = found.Id,
                    ["trainer"] = new JsonObject { ["id"] = Nodes.Copy(found.Item["trainer_id"]), ["title"] = TrainerName(call.Data, found.Item) },
                    ["occurrence_client_spots"] = new JsonArray(taken),
                    ["room_map"] = Nodes.Copy(room)
                }
            });
        }

        #endregion

        #region Helpers

        static Class Occurrence(Call call) => Find(call.Data, call.RouteId());

        /// <summary>Runs the handler on the route's class for the client the request acts for; 404 for neither.</summary>
        static Reply OnClass(Call call, Func<Class, long, Reply> handler)
        {
            var found = Occurrence(call);
            var client = Client(call);
            return found == null || client == null ? Reply.Error(404, "No such class.", "id", "invalid") : handler(found, (long)client["id"]);
        }

        /// <summary>The client the request acts for: client_id if it is the member or their linked client, else the member.</summary>
        static JsonObject Client(Call call)
        {
            var id = (long?)call.Json["client_id"];
            if (id == null || id == call.Session.UserId)
                return call.User;
            return Nodes.Ids(call.User["linked_client_ids"]).Contains(id.Value) ? call.Data.Find("users", id) : null;
        }

        static HashSet<long> FreeSpots(ClubData data, Class found)
        {
            var taken = Nodes.Ids(found.Item["taken_spot_ids"])
                .Concat(Bookings(data).Where(x => (long)x["occurrence_id"] == found.Id && x["room_map_spot_id"] != null).Select(x => (long)x["room_map_spot_id"]));
            var room = data.Find("rooms", (long?)found.Item["room_id"]);
            return (room?["spots"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Where(x => (bool?)x["disabled"] != true).Select(x => (long)x["id"]).Except(taken).ToHashSet();
        }

        /// <summary>The name of the class's trainer (in "trainers").</summary>
        static string TrainerName(ClubData data, JsonObject item) =>
            data.Find("trainers", (long?)item["trainer_id"]) is JsonObject trainer ? Shapes.Name(trainer) : null;

        /// <summary>The ids of the member's stars of one kind.</summary>
        public static HashSet<long> Starred(ClubData data, long userId, string type) =>
            data.All("stars").Where(x => (long?)x["user_id"] == userId && (string)x["starrable_type"] == type)
                .Select(x => (long)x["starrable_id"]).ToHashSet();

        /// <summary>A refused action: 422 with the class and the error the app's helpers read.</summary>
        static Reply Failed(Call call, Class found, long userId, string type)
        {
            var occurrence = Shape(call, found, userId, true);
            occurrence["errors"] = new JsonArray(new JsonObject { ["on"] = "base", ["type"] = type });
            return new Reply { Status = 422, Body = new JsonObject { ["occurrence"] = occurrence, ["exception"] = type } };
        }

        /// <summary>Serialize.Occurrence.Index, or with full Serialize.Occurrence.Form, as the client sees the class.</summary>
        static JsonObject Shape(Call call, Class found, long userId, bool full)
        {
            var data = call.Data;
            var item = found.Item;
            var booking = BookingOf(data, found.Id, userId);
            var state = (string)booking?["state"];
            var location = data.Find("locations", (long?)item["location_id"]);
            var waiting = WaitList(data, found);
            var result = new JsonObject
            {
                ["id"] = found.Id,
                ["occurs_at"] = found.OccursAt.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                ["duration_in_hours"] = found.Minutes / 60,
                ["duration_in_minutes"] = found.Minutes % 60,
                ["trainer_id"] = Nodes.Copy(item["trainer_id"]),
                ["trainer_name"] = TrainerName(data, item),
                ["location_name"] = Nodes.Copy(location?["name"]),
                ["sub_location_name"] = Nodes.Copy(item["sub_location_name"] ?? location?["name"]),
                ["service_id"] = Nodes.Copy(item["service_id"]),
                ["service_title"] = Nodes.Copy(item["title"]),
                ["service_description"] = Nodes.Copy(item["description"]),
                ["service_logo_url"] = Nodes.Copy(item["logo_url"]),
                ["service_category_id"] = Nodes.Copy(item["service_category_id"]),
                ["activity_category_id"] = Nodes.Copy(item["activity_category_id"]),
                ["service_group_size"] = Nodes.Copy(item["group_size"]),
                ["attended_clients_count"] = Joined(data, found),
                ["position_on_waiting_list"] = state == "waiting" ? ((int?)item["waiting"] ?? 0) + waiting.IndexOf(booking) + 1 : 0,
                ["is_joined"] = state == "joined",
                ["is_waiting"] = state == "waiting",
                ["is_requested"] = state == "requested",
                ["is_readonly"] = found.OccursAt <= DateTime.UtcNow,
                ["lock_version"] = 0,
                ["actions"] = new JsonArray(Actions(call, found, booking).Select(x => (JsonNode)x).ToArray()),
                ["show_free_spaces"] = true,
                ["can_rate"] = false
            };
            if (!full)
                return result;
            var spot = data.Find("rooms", (long?)item["room_id"])?["spots"]?.AsArray().OfType<JsonObject>()
                .FirstOrDefault(x => (long)x["id"] == ((long?)booking?["room_map_spot_id"] ?? -1));
            result["with_room_map"] = item["room_id"] != null;
            result["room_map_spot_id"] = Nodes.Copy(booking?["room_map_spot_id"]);
            result["room_map_spot_number"] = Nodes.Copy(spot?["number"]);
            result["livestream_url"] = Nodes.Copy(item["livestream_url"]);
            result["livestream_origin"] = Nodes.Copy(item["livestream_origin"]);
            result["livestream_youtube_id"] = Nodes.Copy(item["livestream_youtube_id"]);
            result["tags"] = new JsonArray(Nodes.Ids(item["tag_ids"]).Select(id => data.Find("tags", id)).Where(x => x != null).Select(x => Nodes.Copy(x)).ToArray());
            result["errors"] = new JsonArray();
            result["warnings"] = new JsonArray();
            return result;
        }

        #endregion
    }
}
