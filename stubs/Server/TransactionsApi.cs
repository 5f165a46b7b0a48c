// Part of the stand-in for the club's server: the member's money transactions and their receipts.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/transactions: the signed-in user's payments (and income) between two days.</summary>
    public static class TransactionsApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/transactions/money.json", true, Money);
        }

        /// <summary>
        /// Transactions.Money: the user's transactions paid from unified_filters.since to .till (whole days), of the
        /// kind .income asks for, newest first, a page of limit.start/.count. The data gives each one's day as
        /// days_ago (before today) and its time of day, so the history stays recent.
        /// </summary>
        static Reply Money(Call call)
        {
            var userId = (long)call.User["id"];
            var since = Day(call.Value("unified_filters", "since"));
            var till = Day(call.Value("unified_filters", "till"));
            var income = (bool?)call.Value("unified_filters", "income");
            var start = (int?)call.Value("limit", "start") ?? 0;
            var count = (int?)call.Value("limit", "count") ?? 100;

            var list = call.Data.All("transactions")
                .Where(x => (long?)x["user_id"] == userId && (income == null || ((bool?)x["income"] ?? false) == income))
                .Select(x => (Item: x, PaidAt: DateTime.Today.AddDays(-(int)x["days_ago"]).Add(TimeSpan.Parse((string)x["time"] ?? "12:00", CultureInfo.InvariantCulture))))
                .Where(x => (since == null || x.PaidAt.Date >= since) && (till == null || x.PaidAt.Date <= till))
                .OrderByDescending(x => x.PaidAt)
                .Skip(start).Take(count)
                .Select(x =>
                {
                    var money = Nodes.Pick(x.Item, "id", "product_name", "quantity", "total", "receipt_url");
                    money["paid_at"] = new DateTimeOffset(x.PaidAt).ToString("o", CultureInfo.InvariantCulture);
                    return (JsonNode)money;
                });
            return Reply.Ok(new JsonObject { ["data"] = new JsonArray(list.ToArray()) });
        }

        static DateTime? Day(JsonNode value) =>
            value == null ? null : DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).Date;
    }
}
