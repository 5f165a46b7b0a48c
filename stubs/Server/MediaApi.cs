// Part of the stand-in for the club's server: on-demand media (announcement categories and announcements), workout
// categories and workouts with their exercises and timer sounds, and the members' exercise diaries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server
{
    /// <summary>/media reads filtered per member (stars, private workouts, own diaries), and the media files.</summary>
    public static class MediaApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/media/announcement_categories.json", true, AnnouncementCategories);
            routes.Get("/media/announcements.json", true, Announcements);
            routes.Get("/media/announcements/{id}.json", true, Announcement);
            routes.Get("/media/workout_categories.json", true, WorkoutCategories);
            routes.Get("/media/workouts.json", true, Workouts);
            routes.Get("/media/workouts/{id}.json", true, Workout);
            routes.Get("/media/diaries.json", true, Diaries);
            routes.Post("/media/diaries.json", true, CreateDiary);
            routes.Delete("/media/diaries/{id}.json", true, DeleteDiary);
            routes.App.MapGet("/media/files/{name}", (string name) => Results.File(Silence(), "audio/wav", name));
        }

        /// <summary>A timer sound: a fifth of a second of silence as 8 kHz 8-bit mono PCM (WAV).</summary>
        static byte[] Silence()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            const int samples = 1600;
            writer.Write("RIFF"u8.ToArray()); writer.Write(36 + samples); writer.Write("WAVEfmt "u8.ToArray());
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(8000);
            writer.Write((short)1); writer.Write((short)8); writer.Write("data"u8.ToArray()); writer.Write(samples);
            writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
            return stream.ToArray();
        }

        #region Announcements

        /// <summary>Filters: fulltext, disabled, is_overall_category, skip_announcement_categories_without_tags, starred, club_id.</summary>
        static Reply AnnouncementCategories(Call call)
        {
            var f = (string name) => call.Value("unified_filters", name);
            var text = (string)f("fulltext");
            var list = call.Data.All("announcement_categories").Where(x =>
                Matches(text, x, "title", "description") &&
                ((bool?)f("disabled") == null || ((bool?)x["disabled"] ?? false) == (bool)f("disabled")) &&
                ((bool?)f("is_overall_category") == null || ((bool?)x["is_overall_category"] ?? false) == (bool)f("is_overall_category")) &&
                ((bool?)f("skip_announcement_categories_without_tags") != true || Nodes.Ids(x["tag_ids"]).Any()) &&
                ((long?)f("club_id") == null || (long?)x["club_id"] == (long)f("club_id")) &&
                ((bool?)f("starred") != true || Starred(call, "announcement_category", x)));
            if ((bool?)call.Value("unified_sorting", "priority") != null)
                list = list.OrderBy(x => (long?)x["priority"] ?? 0);
            var items = list.Select(x =>
            {
                var item = Nodes.Pick(x, "id", "title", "description", "logo_url");
                item["starred"] = Starred(call, "announcement_category", x);
                return (JsonNode)item;
            }).ToArray();
            return Reply.Ok(new JsonObject { ["announcement_categories"] = new JsonArray(items), ["count"] = items.Length });
        }

        /// <summary>
        /// Filters: fulltext, starred, featured, kind (none: any; video; pdf: documents; text: web pages and images),
        /// category_ids (any of them) and tag_ids (within one tag category any of them, across categories all); paged by
        /// limit, count is the number of matches.
        /// </summary>
        static Reply Announcements(Call call)
        {
            var f = (string name) => call.Value("unified_filters", name);
            var text = (string)f("fulltext");
            var kind = (string)f("kind");
            var categoryIds = Nodes.Ids(f("category_ids")).ToList();
            var tagGroups = Nodes.Ids(f("tag_ids")).GroupBy(id => (long?)call.Data.Find("tags", id)?["tag_category"]?["id"]).ToList();
            var list = call.Data.All("announcements").Where(x =>
                Matches(text, x, "title", "sub_title", "description") &&
                ((bool?)f("featured") != true || (bool?)x["featured"] == true) &&
                (kind == null || kind == "none" || KindOf(kind).Contains((string)x["kind"])) &&
                (categoryIds.Count == 0 || Nodes.Ids(x["category_ids"]).Intersect(categoryIds).Any()) &&
                tagGroups.All(g => Nodes.Ids(x["tag_ids"]).Intersect(g).Any()) &&
                ((bool?)f("starred") != true || Starred(call, "announcement", x)))
                .OrderByDescending(x => (string)x["timestamp"]).ToList();
            var items = call.Page(list).Select(x => (JsonNode)AnnouncementShape(call, x, false)).ToArray();
            return Reply.Ok(new JsonObject { ["announcements"] = new JsonArray(items), ["count"] = list.Count });
        }

        static Reply Announcement(Call call)
        {
            var announcement = call.Data.Find("announcements", call.RouteId());
            return announcement == null
                ? Reply.Error(404, "No such announcement.")
                : Reply.Ok(new JsonObject { ["announcement"] = AnnouncementShape(call, announcement, true) });
        }

        static string[] KindOf(string requested) => requested switch
        {
            "pdf" => new[] { "document" },
            "text" => new[] { "web", "image" },
            _ => new[] { requested }
        };

        /// <summary>Serialize.Announcement.Index (Show with content_url), its tags and the member's star.</summary>
        static JsonObject AnnouncementShape(Call call, JsonObject x, bool show)
        {
            var item = Nodes.Pick(x, "id", "title", "description", "sub_title", "kind", "timestamp", "name");
            foreach (var url in new[] { "thumbnail_url", "source_url", "announcement_image_url" }.Concat(show ? new[] { "content_url" } : new string[0]))
                item[url] = call.Absolute((string)x[url]);
            item["tags"] = Tags(call, x["tag_ids"]);
            item["starred"] = Starred(call, "announcement", x);
            return item;
        }

        /// <summary>Serialize.Tag.Index of each tag id, with its tag category.</summary>
        static JsonArray Tags(Call call, JsonNode ids) =>
            new JsonArray(Nodes.Ids(ids).Select(id => Nodes.Copy(call.Data.Find("tags", id))).Where(t => t != null).ToArray());

        #endregion

        #region Workouts

        /// <summary>Filters: id, fulltext, hidden, starred, club_id; sorted by priority if asked.</summary>
        static Reply WorkoutCategories(Call call)
        {
            var f = (string name) => call.Value("unified_filters", name);
            var text = (string)f("fulltext");
            var id = (string)f("id");
            var list = call.Data.All("workout_categories").Where(x =>
                (string.IsNullOrEmpty(id) || x["id"].ToString() == id) &&
                Matches(text, x, "name") &&
                ((bool?)f("hidden") == null || ((bool?)x["hidden"] ?? false) == (bool)f("hidden")) &&
                ((long?)f("club_id") == null || (long?)x["club_id"] == (long)f("club_id")) &&
                ((bool?)f("starred") != true || Starred(call, "workout_category", x)));
            if ((bool?)call.Value("unified_sorting", "priority") != null)
                list = list.OrderBy(x => (long?)x["priority"] ?? 0);
            var items = call.Page(list).Select(x =>
            {
                var item = Nodes.Pick(x, "id", "name");
                item["logo_url"] = call.Absolute((string)x["logo_url"]);
                item["starred"] = Starred(call, "workout_category", x);
                return (JsonNode)item;
            }).ToArray();
            return Reply.Ok(new JsonObject { ["data"] = new JsonArray(items), ["count"] = items.Length });
        }

        /// <summary>
        /// The workouts the member may see (public ones, and private ones assigned to them). Filters: fulltext,
        /// category_ids, my (only those assigned to them), disabled, starred, tag_ids; sorted by title or newest first.
        /// </summary>
        static Reply Workouts(Call call)
        {
            var f = (string name) => call.Value("unified_filters", name);
            var text = (string)f("fulltext");
            var categoryIds = Nodes.Ids(f("category_ids")).ToList();
            var tagIds = Nodes.Ids(f("tag_ids")).ToList();
            var list = call.Data.All("workouts").Where(x =>
                Visible(call, x) &&
                ((bool?)f("my") != true || Nodes.Ids(x["user_ids"]).Contains(call.Session.UserId)) &&
                Matches(text, x, "title", "sub_title", "description") &&
                (categoryIds.Count == 0 || Nodes.Ids(x["category_ids"]).Intersect(categoryIds).Any()) &&
                (tagIds.Count == 0 || Nodes.Ids(x["tag_ids"]).Intersect(tagIds).Any()) &&
                ((bool?)f("disabled") == null || ((bool?)x["disabled"] ?? false) == (bool)f("disabled")) &&
                ((bool?)f("starred") != true || Starred(call, "workout", x)));
            if ((bool?)call.Value("unified_sorting", "title") == true)
                list = list.OrderBy(x => (string)x["title"], StringComparer.OrdinalIgnoreCase);
            else if ((bool?)call.Value("unified_sorting", "created_at") == true)
                list = list.OrderByDescending(x => (string)x["created_at"]);
            var all = list.ToList();
            var items = call.Page(all).Select(x => (JsonNode)WorkoutShape(call, x, false)).ToArray();
            return Reply.Ok(new JsonObject { ["workouts"] = new JsonArray(items), ["count"] = all.Count });
        }

        static Reply Workout(Call call)
        {
            var workout = call.Data.Find("workouts", call.RouteId());
            return workout == null || !Visible(call, workout)
                ? Reply.Error(404, "No such workout.")
                : Reply.Ok(new JsonObject { ["workout"] = WorkoutShape(call, workout, true) });
        }

        static bool Visible(Call call, JsonObject workout) =>
            (string)workout["visibility"] != "private" || Nodes.Ids(workout["user_ids"]).Contains(call.Session.UserId);

        /// <summary>Serialize.Workout.Index (Show with the video and the exercises); total_time is the exercises' time.</summary>
        static JsonObject WorkoutShape(Call call, JsonObject x, bool show)
        {
            var item = Nodes.Pick(x, "id", "title", "sub_title", "description", "item_type", "visibility");
            item["category_name"] = (string)call.Data.Find("workout_categories", Nodes.Ids(x["category_ids"]).FirstOrDefault())?["name"];
            item["logo_url"] = call.Absolute((string)x["logo_url"]);
            item["landing_image_url"] = call.Absolute((string)x["landing_image_url"]);
            var exercises = (x["excercises"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            item["total_time"] = (long?)x["total_time"] ?? exercises.Sum(Duration);
            item["starred"] = Starred(call, "workout", x);
            item["tags"] = Tags(call, x["tag_ids"]);
            if (show)
            {
                item["video_url"] = call.Absolute((string)x["video_url"]);
                item["excercises"] = new JsonArray(exercises.Select(e =>
                {
                    var exercise = (JsonObject)Nodes.Copy(e);
                    exercise["total_time"] = Duration(e);
                    foreach (var url in new[] { "thumbnail_url", "prepare_audio_file_url", "work_audio_file_url", "rest_audio_file_url" })
                        exercise[url] = call.Absolute((string)e[url]);
                    foreach (var video in new[] { "loop_video", "preview_video" })
                        if (exercise[video] is JsonObject v)
                            foreach (var url in new[] { "player_url", "file_url", "url" })
                                v[url] = call.Absolute((string)v[url]);
                    return (JsonNode)exercise;
                }).ToArray());
            }
            return item;
        }

        /// <summary>An exercise's seconds: Tabata runs prepare once a session and work and rest each cycle; others work alone.</summary>
        static long Duration(JsonObject e)
        {
            long Get(string name) => (long?)e[name] ?? 0;
            return (string)e["kind"] == "Tabata" ? (Get("prepare") + (Get("work") + Get("rest")) * Get("cycles")) * Get("sessions") : Get("work");
        }

        #endregion

        #region Diaries

        /// <summary>The member's own exercise diaries, newest first; filters exercise_id, workout_id, deleted.</summary>
        static Reply Diaries(Call call)
        {
            var f = (string name) => call.Value("unified_filters", name);
            var list = call.Data.All("diaries").Where(x =>
                (long?)x["user_id"] == call.Session.UserId &&
                ((long?)f("exercise_id") == null || (long?)x["excercise_id"] == (long)f("exercise_id")) &&
                ((long?)f("workout_id") == null || (long?)x["workout_id"] == (long)f("workout_id")) &&
                ((bool?)x["deleted"] ?? false) == ((bool?)f("deleted") ?? false))
                .OrderByDescending(x => (string)x["created_at"]).ThenByDescending(x => (long)x["id"]);
            return Reply.Ok(new JsonObject { ["diaries"] = new JsonArray(list.Select(x => (JsonNode)DiaryShape(x)).ToArray()) });
        }

        /// <summary>Keeps an exercise diary {diary: {category, excercise_diary_attributes}} with at least one value.</summary>
        static Reply CreateDiary(Call call)
        {
            var attributes = call.Value("diary", "excercise_diary_attributes") as JsonObject;
            if ((string)call.Value("diary", "category") != "excercise" || attributes == null)
                return Reply.Error(422, "Only exercise diaries can be kept.", "category", "invalid");
            var values = new[] { "sets", "reps", "weight" }.Select(n => ((string)attributes[n])?.Trim()).ToArray();
            if (values.All(string.IsNullOrEmpty))
                return Reply.Error(422, "Give sets, reps or weight.", "excercise_diary_attributes", "blank");
            var exercise = call.Data.All("workouts").SelectMany(w => (w["excercises"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                .FirstOrDefault(e => (long?)e["id"] == (long?)attributes["excercise_id"]);
            if (exercise == null)
                return Reply.Error(422, "No such exercise.", "excercise_id", "invalid");

            var diaries = call.Data.Root["diaries"] as JsonArray ?? (JsonArray)(call.Data.Root["diaries"] = new JsonArray());
            var diary = new JsonObject
            {
                ["id"] = call.Data.All("diaries").Select(x => (long)x["id"]).DefaultIfEmpty(700).Max() + 1,
                ["user_id"] = call.Session.UserId,
                ["workout_id"] = Nodes.Copy(attributes["workout_id"]),
                ["excercise_id"] = Nodes.Copy(attributes["excercise_id"]),
                ["sets"] = values[0],
                ["reps"] = values[1],
                ["weight"] = values[2],
                ["created_at"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                ["deleted"] = false
            };
            diaries.Add(diary);
            return Reply.Ok(new JsonObject { ["diary"] = DiaryShape(diary) });
        }

        static Reply DeleteDiary(Call call)
        {
            var diary = call.Data.All("diaries").FirstOrDefault(x => (long)x["id"] == call.RouteId() && (long?)x["user_id"] == call.Session.UserId);
            if (diary == null || (bool?)diary["deleted"] == true)
                return Reply.Error(404, "No such diary.");
            diary["deleted"] = true;
            return Reply.Ok();
        }

        /// <summary>Serialize.Diary.Index</summary>
        static JsonObject DiaryShape(JsonObject x) => new JsonObject
        {
            ["id"] = Nodes.Copy(x["id"]),
            ["created_at"] = Nodes.Copy(x["created_at"]),
            ["exercise_sets"] = Nodes.Copy(x["sets"]),
            ["exercise_reps"] = Nodes.Copy(x["reps"]),
            ["exercise_weight"] = Nodes.Copy(x["weight"])
        };

        #endregion

        #region Helpers

        /// <summary>True when the member has starred the item (stars are kept per member).</summary>
        static bool Starred(Call call, string type, JsonObject item) =>
            ScheduleApi.Starred(call.Data, call.Session.UserId, type).Contains((long)item["id"]);

        static bool Matches(string text, JsonObject item, params string[] fields) =>
            string.IsNullOrWhiteSpace(text) || fields.Any(n => ((string)item[n])?.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase) == true);

        #endregion
    }
}
