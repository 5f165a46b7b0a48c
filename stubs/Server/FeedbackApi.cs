// Part of the stand-in for the club's server: members' feedback to the club or messages to an instructor.
// data.json's "feedbacks" keeps them: {id, user_id, send_to_user_id, text, filename, content_type, size, created_at}.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>POST /users/feedback.</summary>
    public static class FeedbackApi
    {
        public static void Map(Routes routes)
        {
            routes.Post("/users/feedback.json", true, Create);
        }

        /// <summary>
        /// Keeps {feedback: {text, send_to_user_id, filename}}; filename names the multipart part of an attached
        /// file. Text or a file is needed, and send_to_user_id must be one of the club's enabled trainers.
        /// </summary>
        static Reply Create(Call call)
        {
            var data = call.Data;
            var text = (string)call.Value("feedback", "text");
            var file = call.Files?.FirstOrDefault(x => x.Name == (string)call.Value("feedback", "filename"));
            var to = (long?)call.Value("feedback", "send_to_user_id");
            var trainer = data.Find("trainers", to);
            if (string.IsNullOrWhiteSpace(text) && file == null)
                return AppointmentsApi.Failed("feedback", "text", "blank");
            if (to != null && (trainer == null || (long?)trainer["club_id"] != (long?)call.Club["id"] || (bool?)trainer["disabled"] == true))
                return AppointmentsApi.Failed("feedback", "send_to_user_id", "invalid");

            var feedbacks = data.Root["feedbacks"] as JsonArray ?? (JsonArray)(data.Root["feedbacks"] = new JsonArray());
            var feedback = new JsonObject
            {
                ["id"] = data.All("feedbacks").Select(x => (long)x["id"]).DefaultIfEmpty(0).Max() + 1,
                ["user_id"] = call.Session.UserId,
                ["send_to_user_id"] = to,
                ["text"] = text,
                ["filename"] = file?.FileName,
                ["content_type"] = file?.ContentType,
                ["size"] = file?.Length,
                ["created_at"] = DateTime.UtcNow.ToString("o")
            };
            feedbacks.Add(feedback);
            var result = Nodes.Pick(feedback, "id", "send_to_user_id", "text");
            result["filename"] = null;
            result["errors"] = new JsonArray();
            return Reply.Ok(new JsonObject { ["feedback"] = result });
        }
    }
}
