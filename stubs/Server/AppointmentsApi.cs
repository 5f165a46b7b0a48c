// Part of the stand-in for the club's server: 1-to-1 appointments with an instructor.
//
// data.json's "appointment_hours" holds when each trainer activity can be booked: {trainer_activity_id, days (ISO
// weekdays 1-7), since, till ("HH:mm", club time)}. The free time is those hours less the instructor's classes and
// appointments on the timetable. A booked appointment becomes a one-off individual class of the timetable with the
// member's booking (data.json's "timetable" and "bookings"), so My schedule shows it; it takes one credit of a
// client_service_packages item that covers the service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/schedule/appointments: the free time slots, and booking one.</summary>
    public static class AppointmentsApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/schedule/appointments/{appointment_id}/time_slots.json", true, TimeSlots);
            routes.Post("/schedule/appointments.json", true, Create);
        }

        /// <summary>The club's booking interval in minutes (booking_minutes_interval, else 5).</summary>
        static int Interval(Call call) => Math.Max(1, (int?)call.Club?["settings"]?["booking_minutes_interval"] ?? 5);

        /// <summary>
        /// The activity's free spans between two UTC times: its hours on each day less its instructor's classes and
        /// appointments; each starts on the booking interval and after now, and is at least the service long.
        /// </summary>
        public static List<(DateTime Since, DateTime Till)> FreeSpans(Call call, JsonObject activity, DateTime since, DateTime till)
        {
            var data = call.Data;
            var zone = ScheduleApi.Zone(data);
            var interval = Interval(call);
            var minutes = (long?)data.Find("services", (long?)activity["service_id"])?["duration_in_minutes"] ?? 60;
            var busy = ScheduleApi.Classes(data, since.AddDays(-1), till)
                .Where(x => (long?)x.Item["trainer_id"] == (long?)activity["trainer_id"]).ToList();
            var earliest = DateTime.UtcNow > since ? DateTime.UtcNow : since;

            var spans = new List<(DateTime Since, DateTime Till)>();
            var to = TimeZoneInfo.ConvertTimeFromUtc(till, zone).Date;
            foreach (var hours in data.All("appointment_hours").Where(x => (long?)x["trainer_activity_id"] == (long)activity["id"]))
                for (var day = TimeZoneInfo.ConvertTimeFromUtc(since, zone).Date; day <= to; day = day.AddDays(1))
                {
                    if (!Nodes.Ids(hours["days"]).Contains(day.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)day.DayOfWeek))
                        continue;
                    var pieces = new List<(DateTime Since, DateTime Till)> { (ClubTime(day, (string)hours["since"], zone), ClubTime(day, (string)hours["till"], zone)) };
                    foreach (var taken in busy)
                        pieces = pieces.SelectMany(p => taken.Ends <= p.Since || taken.OccursAt >= p.Till ? new[] { p }
                            : new[] { (p.Since, taken.OccursAt), (taken.Ends, p.Till) }).ToList();
                    foreach (var (from, end) in pieces)
                    {
                        var start = from < earliest ? earliest : from;
                        var local = TimeZoneInfo.ConvertTimeFromUtc(start, zone);
                        var off = (local.Minute % interval) * 60 + local.Second + local.Millisecond / 1000.0;
                        if (off > 0)
                            start = start.AddSeconds(interval * 60 - off);
                        var stop = end > till ? till : end;
                        if (start.AddMinutes(minutes) <= stop)
                            spans.Add((start, stop));
                    }
                }
            return spans.OrderBy(x => x.Since).ToList();
        }

        static DateTime ClubTime(DateTime day, string time, TimeZoneInfo zone) =>
            TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(day + TimeSpan.ParseExact(time, "hh\\:mm", CultureInfo.InvariantCulture), DateTimeKind.Unspecified), zone);

        static string Utc(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        /// <summary>
        /// The free time slots between since and till of the trainer_activity_id, else of the service_id's activities
        /// (at location_id when given); each slot carries its trainer activity.
        /// </summary>
        static Reply TimeSlots(Call call)
        {
            var data = call.Data;
            var since = ((DateTime?)call.Json["since"] ?? DateTime.UtcNow).ToUniversalTime();
            var till = ((DateTime?)call.Json["till"] ?? since.AddDays(7)).ToUniversalTime();
            var activityId = (long?)call.Json["trainer_activity_id"];
            var serviceId = (long?)call.Json["service_id"];
            var locationId = (long?)call.Json["location_id"];

            var activities = TrainersApi.Activities(call).Where(x => (bool?)x["bookable"] != false &&
                (activityId == null || (long)x["id"] == activityId) &&
                (serviceId == null || (long?)x["service_id"] == serviceId) &&
                (locationId == null || (long?)x["location_id"] == locationId));
            var slots = activities.SelectMany(a => FreeSpans(call, a, since, till).Select(s => (JsonNode)new JsonObject
            {
                ["since"] = Utc(s.Since),
                ["till"] = Utc(s.Till),
                ["trainer_activity"] = TrainersApi.TrainerActivity(data, a)
            })).OrderBy(x => (string)x["since"]).ToArray();
            return Reply.Ok(new JsonObject { ["time_slots"] = new JsonArray(slots) });
        }

        /// <summary>
        /// Books {appointment: {client_ids, trainer_activity_id, reccurrence_attributes: {starts_at}}} for each client
        /// (the member or their linked clients; none: the member): the start must be on the club's booking interval
        /// and the whole session in the activity's free time, and each client needs a credit for the service.
        /// </summary>
        static Reply Create(Call call)
        {
            var data = call.Data;
            var activity = TrainersApi.Activities(call).FirstOrDefault(x => (long)x["id"] == ((long?)call.Value("appointment", "trainer_activity_id") ?? 0) && (bool?)x["bookable"] != false);
            if (activity == null)
                return Failed("trainer_activity_id", "invalid");
            var service = data.Find("services", (long?)activity["service_id"]);
            var minutes = (long?)service?["duration_in_minutes"] ?? 60;
            if (call.Value("appointment", "reccurrence_attributes", "starts_at") == null)
                return Failed("starts_at", "blank");
            var start = ((DateTime)call.Value("appointment", "reccurrence_attributes", "starts_at")).ToUniversalTime();
            var zone = ScheduleApi.Zone(data);
            var local = TimeZoneInfo.ConvertTimeFromUtc(start, zone);
            if (local.Minute % Interval(call) != 0 || local.Second != 0)
                return Failed("starts_at", "invalid");
            if (!FreeSpans(call, activity, start, start.AddMinutes(minutes)).Any(s => s.Since == start))
                return Failed("starts_at", "occurrence_booking_spot_unavailable");

            var clientIds = Nodes.Ids(call.Value("appointment", "client_ids")).ToList();
            if (clientIds.Count == 0)
                clientIds.Add(call.Session.UserId);
            if (clientIds.Any(id => id != call.Session.UserId && !Nodes.Ids(call.User["linked_client_ids"]).Contains(id)))
                return Failed("client_ids", "invalid");
            var packages = clientIds.Select(id => ScheduleApi.PackageFor(data, id, (long)service["id"], start)).ToList();
            if (packages.Any(x => x == null))
                return Failed("client_ids", "insufficient_credits");

            var trainer = data.Find("trainers", (long?)activity["trainer_id"]);
            var timetable = data.Root["timetable"] as JsonArray ?? (JsonArray)(data.Root["timetable"] = new JsonArray());
            var item = new JsonObject
            {
                ["id"] = data.All("timetable").Select(x => (long)x["id"]).DefaultIfEmpty(0).Max() + 1,
                ["service_id"] = (long)service["id"],
                ["title"] = Nodes.Copy(service["service_title"]),
                ["description"] = Nodes.Copy(service["declaration"]),
                ["service_category_id"] = Nodes.Copy(service["service_category_id"]),
                ["activity_category_id"] = Nodes.Copy(service["activity_category_id"]),
                ["trainer_id"] = (long)trainer["id"],
                ["location_id"] = Nodes.Copy(activity["location_id"]),
                ["date"] = local.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["time"] = local.ToString("HH:mm", CultureInfo.InvariantCulture),
                ["duration_in_minutes"] = minutes,
                ["group_size"] = clientIds.Count,
                ["individual"] = true
            };
            timetable.Add(item);
            var occurrenceId = ScheduleApi.Classes(data, start, start).First(x => x.Item == item).Id;
            var bookings = data.Root["bookings"] as JsonArray ?? (JsonArray)(data.Root["bookings"] = new JsonArray());
            for (var i = 0; i < clientIds.Count; i++)
            {
                packages[i]["credits_used"] = ((long?)packages[i]["credits_used"] ?? 0) + 1;
                bookings.Add(new JsonObject { ["occurrence_id"] = occurrenceId, ["user_id"] = clientIds[i], ["state"] = "joined", ["client_service_package_id"] = (long)packages[i]["id"] });
            }
            return Reply.Ok(new JsonObject { ["appointment"] = new JsonObject { ["id"] = occurrenceId, ["errors"] = new JsonArray() } });
        }

        static Reply Failed(string on, string type) => Failed("appointment", on, type);

        /// <summary>A refused request: 422 with the errors under the model's key (the booking and feedback pages read them).</summary>
        public static Reply Failed(string model, string on, string type) => new Reply
        {
            Status = 422,
            Body = new JsonObject
            {
                [model] = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["on"] = on, ["type"] = type }) },
                ["exception"] = type
            }
        };
    }
}
