// Stand-in for Stripe, the card-payment service (a billing service: not rebuilt). It answers the Stripe API calls the
// app's Stripe class makes through Stripe.net (POST /stripe/v1/payment_methods) and the club server's charges.
// It declines every card, as an unpaid billing stand-in must; only a test's own call (AcceptCards = true) makes it
// accept. The host and the tests point Stripe.net's client at {server}/stripe.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server
{
    /// <summary>The card-payment stand-in: payment methods by id and the charges made on them.</summary>
    public static class StripeStandIn
    {
        public const string Path = "/stripe";

        public record Card(string Id, string Brand, string Last4);

        static readonly Dictionary<string, Card> Cards = new Dictionary<string, Card>();

        /// <summary>False: every card is declined. Only a test sets it, for its own run.</summary>
        public static bool AcceptCards { get; set; }

        public static void Map(WebApplication app)
        {
            app.MapPost(Path + "/v1/payment_methods", CreatePaymentMethod);
        }

        /// <summary>A card payment method from the form Stripe.net posts (type, card[number], card[exp_month], card[exp_year], card[cvc]).</summary>
        static async Task CreatePaymentMethod(HttpContext context)
        {
            var form = await context.Request.ReadFormAsync();
            var number = ((string)form["card[number]"] ?? "").Replace(" ", "");
            int.TryParse(form["card[exp_month]"], out var month);
            int.TryParse(form["card[exp_year]"], out var year);
            string code = null, message = null;
            if (number.Length < 12 || !number.All(char.IsDigit))
                (code, message) = ("incorrect_number", "Your card number is incorrect.");
            else if (month < 1 || month > 12)
                (code, message) = ("invalid_expiry_month", "Your card's expiration month is invalid.");
            else if (year < DateTime.UtcNow.Year % 100 || (year > 99 && year < DateTime.UtcNow.Year))
                (code, message) = ("invalid_expiry_year", "Your card's expiration year is invalid.");
            else if (!AcceptCards)
                (code, message) = ("card_declined", "Your card was declined.");

            context.Response.ContentType = "application/json";
            if (code != null)
            {
                context.Response.StatusCode = 402;
                await context.Response.WriteAsync(new JsonObject
                {
                    ["error"] = new JsonObject { ["type"] = "card_error", ["code"] = code, ["message"] = message, ["param"] = "card" }
                }.ToJsonString());
                return;
            }

            Card card;
            lock (Cards)
            {
                card = new Card($"pm_standin_{Cards.Count + 1}", number.StartsWith("4") ? "Visa" : "Card", number[^4..]);
                Cards[card.Id] = card;
            }
            await context.Response.WriteAsync(new JsonObject
            {
                ["id"] = card.Id,
                ["object"] = "payment_method",
                ["type"] = "card",
                ["card"] = new JsonObject { ["brand"] = card.Brand.ToLowerInvariant(), ["last4"] = card.Last4, ["exp_month"] = month, ["exp_year"] = year }
            }.ToJsonString());
        }

        /// <summary>The card of a payment method this stand-in made; null for any other id.</summary>
        public static Card Find(string paymentMethod)
        {
            lock (Cards)
                return paymentMethod != null && Cards.TryGetValue(paymentMethod, out var card) ? card : null;
        }

        /// <summary>Charges a payment method: null when paid, else the refusal's message.</summary>
        public static string Charge(string paymentMethod, long amount)
        {
            if (Find(paymentMethod) == null)
                return "No such payment method.";
            return AcceptCards ? null : "Your card was declined.";
        }
    }
}
