// Part of the stand-in for the club's server: what the club sells and what members hold. Service packages,
// bundles and top-up products on offer; wallets; promo codes; orders (purchase, subscribe) and their checkout by
// wallet, cash or card (the card through the Stripe stand-in); the packages members hold, their credits and pauses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>/services/service_packages, bundles, client packages; /users/wallets, promocodes, credit_cards; /products; /shop.</summary>
    public static class ShopApi
    {
        public static void Map(Routes routes)
        {
            routes.Get("/services/service_packages.json", true, ServicePackages);
            routes.Get("/services/service_packages/{id}.json", true, call => Found(call, "service_packages", "service_package", x => PackageShow(call, x)));
            routes.Get("/services/bundles.json", true, Bundles);
            routes.Get("/users/wallets.json", true, Wallets);
            routes.Get("/products/topup_products.json", true, TopupProducts);
            routes.Get("/products/topup_products/{id}.json", true, call => Found(call, "topup_products", "topup_product", TopupProduct));
            routes.Put("/users/promocodes/apply.json", true, ApplyPromocode);
            routes.Post("/shop/shop/purchase.json", true, Purchase);
            routes.Post("/shop/shop/subscribe.json", true, Subscribe);
            routes.Post("/shop/payments/wallet/checkout.json", true, WalletCheckout);
            routes.Post("/shop/payments/cash/checkout.json", true, CashCheckout);
            routes.Post("/shop/payments/stripe/checkout.json", true, StripeCheckout);
            routes.Post("/shop/payments/stripe/confirm.json", true, call => Reply.Error(422, "No payment waits for confirmation.", "payment_intent_token"));
            routes.Post("/users/credit_cards.json", true, call => Reply.Ok());
            routes.Put("/users/credit_cards.json", true, SaveCreditCard);
            routes.Get("/shop/products/content_provider_categories.json", true, MerchCategories);
            routes.Get("/shop/products/content_provider_products.json", true, MerchProducts);
            routes.Get("/services/client_service_packages.json", true, ClientPackages);
            routes.Get("/services/client_service_packages/{id}.json", true, call => OwnPackage(call, x => Reply.Ok(new JsonObject { ["client_service_package"] = ClientPackage(call, x) })));
            routes.Put("/services/client_service_packages/{id}/pause_installments.json", true, call => OwnPackage(call, x => Pause(call, x)));
            routes.Put("/services/client_service_packages/{id}/unpause_installments.json", true, call => OwnPackage(call, x => Unpause(call, x)));
        }

        #region Offer

        /// <summary>
        /// Packages filtered by unified_filters (fulltext, service_category_id, location_id, tag_ids, credit_service_ids,
        /// trainer_id, trainer_as_payee_id). A trainer's packages are those naming the trainer; asked for the packages
        /// that credit a service with a trainer, those naming no trainer count too.
        /// </summary>
        static Reply ServicePackages(Call call)
        {
            var fulltext = (string)call.Value("unified_filters", "fulltext");
            var categoryId = (long?)call.Value("unified_filters", "service_category_id");
            var locationId = (long?)call.Value("unified_filters", "location_id");
            var tagIds = Nodes.Ids(call.Value("unified_filters", "tag_ids")).ToList();
            var serviceIds = Nodes.Ids(call.Value("unified_filters", "credit_service_ids")).ToList();
            var trainerId = (long?)call.Value("unified_filters", "trainer_id");
            var payeeId = (long?)call.Value("unified_filters", "trainer_as_payee_id");

            var packages = call.Data.All("service_packages").Where(x =>
                (long?)x["club_id"] == (long?)call.Club["id"] &&
                Matches(x, fulltext) &&
                AnyOrNone(x["service_category_ids"], categoryId) &&
                AnyOrNone(x["location_ids"], locationId) &&
                (tagIds.Count == 0 || Nodes.Ids(x["tag_ids"]).Intersect(tagIds).Any()) &&
                (serviceIds.Count == 0 || Nodes.Ids(x["service_ids"]).Intersect(serviceIds).Any()) &&
                (trainerId == null || Nodes.Ids(x["trainer_ids"]).Contains(trainerId.Value) || (serviceIds.Count > 0 && !Nodes.Ids(x["trainer_ids"]).Any())) &&
                (payeeId == null || (long?)x["trainer_as_payee_id"] == payeeId));
            if ((bool?)call.Value("unified_sorting", "position") == true)
                packages = packages.OrderBy(x => (long?)x["position"] ?? 0);
            var list = call.Page(packages).Select(x => (JsonNode)PackageIndex(call, x)).ToArray();
            return Reply.Ok(new JsonObject { ["service_packages"] = new JsonArray(list), ["count"] = list.Length });
        }

        /// <summary>Bundles filtered by unified_filters (fulltext, id, tag_ids, trainer_id).</summary>
        static Reply Bundles(Call call)
        {
            var fulltext = (string)call.Value("unified_filters", "fulltext");
            var ids = Nodes.Ids(call.Value("unified_filters", "id")).ToList();
            var tagIds = Nodes.Ids(call.Value("unified_filters", "tag_ids")).ToList();
            var trainerId = (long?)call.Value("unified_filters", "trainer_id");
            var bundles = call.Data.All("bundles").Where(x =>
                (long?)x["club_id"] == (long?)call.Club["id"] && Matches(x, fulltext) &&
                (ids.Count == 0 || ids.Contains((long)x["id"])) &&
                (tagIds.Count == 0 || Nodes.Ids(x["tag_ids"]).Intersect(tagIds).Any()) &&
                (trainerId == null || Nodes.Ids(x["trainer_ids"]).Contains(trainerId.Value))).ToList();
            var list = call.Page(bundles).Select(x => (JsonNode)Nodes.Pick(x, "id", "name", "description", "cost")).ToArray();
            return Reply.Ok(new JsonObject { ["bundles"] = new JsonArray(list), ["count"] = bundles.Count });
        }

        static Reply TopupProducts(Call call)
        {
            var fulltext = (string)call.Value("unified_filters", "fulltext");
            var products = call.Data.All("topup_products").Where(x => (long?)x["club_id"] == (long?)call.Club["id"] && Matches(x, fulltext));
            return Reply.Ok(new JsonObject { ["topup_products"] = new JsonArray(call.Page(products).Select(x => (JsonNode)TopupProduct(x)).ToArray()) });
        }

        static JsonObject TopupProduct(JsonObject product) => Nodes.Pick(product, "id", "name", "price");

        /// <summary>Serialize.ServicePackage.Index; subscribed when the member holds it as a live subscription.</summary>
        static JsonObject PackageIndex(Call call, JsonObject package)
        {
            var result = Nodes.Pick(package, "id", "name", "description", "logo_url", "price", "custom_price", "expires_in",
                "expires_period_type", "pause_allowance_type", "pause_allowance_limit");
            foreach (var flag in new[] { "subscribable", "disabled", "expirable", "pause_allowance_enabled" })
                result[flag] = (bool?)package[flag] ?? false;
            result["subscribed"] = (bool?)package["subscribable"] == true &&
                Held(call.Data, call.Session.UserId).Any(x => (long?)x["service_package_id"] == (long)package["id"]);
            result["service_package_services"] = new JsonArray(Nodes.Ids(package["service_ids"])
                .Select(id => (JsonNode)new JsonObject { ["service_id"] = id, ["credits"] = Nodes.Copy(package["credits"]) }).ToArray());
            result["user_visibility"] = new JsonArray();
            return result;
        }

        /// <summary>Serialize.ServicePackage.Show</summary>
        static JsonObject PackageShow(Call call, JsonObject package)
        {
            var result = PackageIndex(call, package);
            result["service_package_image_url"] = Nodes.Copy(package["image_url"]);
            result["video"] = package["video_url"] == null ? null : new JsonObject { ["file_url"] = Nodes.Copy(package["video_url"]) };
            return result;
        }

        /// <summary>The club's shop categories of unified_filters.type, with the member's stars and their active products' count.</summary>
        static Reply MerchCategories(Call call)
        {
            var type = (string)call.Value("unified_filters", "type");
            var list = call.Data.All("content_provider_categories")
                .Where(x => (long?)x["club_id"] == (long?)call.Club["id"] && (type == null || (string)x["type"] == type))
                .Select(x =>
                {
                    var category = Nodes.Pick(x, "id", "name", "logo_url");
                    category["starred"] = Starred(call, "content_provider_category", (long)x["id"]);
                    category["products_count"] = MerchOf(call, new[] { (long)x["id"] }, false).LongCount();
                    return (JsonNode)category;
                }).ToArray();
            return Reply.Ok(new JsonObject { ["data"] = new JsonArray(list) });
        }

        /// <summary>The shop's products of unified_filters.category_ids (inactive: false leaves out the inactive ones).</summary>
        static Reply MerchProducts(Call call)
        {
            var ids = (call.Value("unified_filters", "category_ids") as JsonArray ?? new JsonArray()).Select(x => long.Parse(x.ToString())).ToArray();
            var list = MerchOf(call, ids, (bool?)call.Value("unified_filters", "inactive")).Select(x =>
            {
                var product = Nodes.Pick(x, "id", "name", "description", "logo_url", "logo_urls", "price", "shipping_fee");
                product["starred"] = Starred(call, "content_provider_product", (long)x["id"]);
                return (JsonNode)product;
            }).ToArray();
            return Reply.Ok(new JsonObject { ["content_provider_products"] = new JsonArray(list) });
        }

        static IEnumerable<JsonObject> MerchOf(Call call, long[] categoryIds, bool? inactive) => call.Data.All("content_provider_products").Where(x =>
            (long?)x["club_id"] == (long?)call.Club["id"] &&
            (categoryIds.Length == 0 || Nodes.Ids(x["category_ids"]).Intersect(categoryIds).Any()) &&
            (inactive == null || ((bool?)x["inactive"] ?? false) == inactive));

        /// <summary>Whether the member starred the item (the "stars" the star endpoint keeps).</summary>
        static bool Starred(Call call, string type, long id) => call.Data.All("stars").Any(x =>
            (long?)x["user_id"] == call.Session.UserId && (string)x["starrable_type"] == type && (long?)x["starrable_id"] == id);

        #endregion

        #region Wallets and promo codes

        static Reply Wallets(Call call)
        {
            var list = UserWallets(call.Data, call.Session.UserId).Select(x => (JsonNode)new JsonObject
            {
                ["id"] = (long)x["id"],
                ["name"] = Nodes.Copy(x["name"]),
                ["amount"] = (long)x["amount"],
                ["wallet_balance"] = Money((long)x["amount"], (string)x["currency_code"]),
                ["expires_at"] = Nodes.Copy(x["expires_at"]),
                ["disabled"] = false
            }).ToArray();
            return Reply.Ok(new JsonObject { ["wallets"] = new JsonArray(list) });
        }

        static IEnumerable<JsonObject> UserWallets(ClubData data, long userId) =>
            data.All("wallets").Where(x => (long?)x["user_id"] == userId && (bool?)x["disabled"] != true);

        /// <summary>The discount of a promo code for these purchases: {discount: Serialize.Discount.Show}.</summary>
        static Reply ApplyPromocode(Call call)
        {
            var error = FindPromocode(call, (string)call.Json["promocode"], call.Json["purchases"] as JsonArray, out var code);
            return error ?? Reply.Ok(new JsonObject { ["discount"] = Nodes.Pick(code, "id", "free_text", "name", "amount_off", "percentage_off") });
        }

        /// <summary>The club's code by text (any case), if it is still valid and covers one of the purchases; else the error reply.</summary>
        static Reply FindPromocode(Call call, string text, JsonArray purchases, out JsonObject code)
        {
            code = call.Data.All("promocodes").FirstOrDefault(x => (long?)x["club_id"] == (long?)call.Club["id"] &&
                string.Equals((string)x["code"], text?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (code == null)
                return Reply.Error(422, "Promo code not found.", "promocode");
            if (code["valid_until"] != null && DateTime.Parse((string)code["valid_until"]) < DateTime.UtcNow)
                return Reply.Error(422, "Promo code has expired.", "promocode", "expired");
            var types = (code["product_types"] as JsonArray)?.Select(x => (string)x).ToList();
            if (types != null && !(purchases ?? new JsonArray()).Any(x => types.Contains((string)x?["product_type"])))
                return Reply.Error(422, "Promo code does not apply to these products.", "promocode");
            return null;
        }

        #endregion

        #region Orders

        static Reply Purchase(Call call)
        {
            var userId = (long?)call.Json["target_user_id"] ?? call.Session.UserId;
            return Order(call, call.Json["purchases"] as JsonArray ?? new JsonArray(), userId, (string)call.Json["promocode"], false);
        }

        static Reply Subscribe(Call call)
        {
            var purchases = new JsonArray(new JsonObject { ["product_type"] = "service_package", ["product_id"] = Nodes.Copy(call.Json["service_package_id"]), ["quantity"] = 1 });
            var package = call.Data.Find("service_packages", (long?)call.Json["service_package_id"]);
            if (package != null && (bool?)package["subscribable"] != true)
                return Reply.Error(422, "This package can't be subscribed to.", "service_package_id");
            return Order(call, purchases, call.Session.UserId, (string)call.Json["promocode"], true);
        }

        /// <summary>
        /// Prices the purchases (a product's shipping fee per unit too), takes the promo code off, stores the order as pending and answers the payment
        /// intent: the club's payment layouts that suit the order (a top-up or merchandise is not paid by wallet or cash: the
        /// app's wallet and cash pages show the package or bundle bought).
        /// </summary>
        static Reply Order(Call call, JsonArray purchases, long userId, string promocode, bool subscription)
        {
            if (purchases.Count == 0)
                return Reply.Error(422, "Nothing to buy.", "purchases", "blank");
            var items = new JsonArray();
            long subtotal = 0;
            string currency = null;
            foreach (var purchase in purchases.OfType<JsonObject>())
            {
                var type = (string)purchase["product_type"];
                var product = call.Data.Find(ProductResource(type), (long?)purchase["product_id"]);
                var price = product?[type == "bundle" ? "cost" : "price"] as JsonObject;
                if (type == "service_package" && product?["custom_price"] is JsonObject custom)
                    price = custom;
                if (price == null || (bool?)product["disabled"] == true)
                    return Reply.Error(422, $"No such product: {type} {purchase["product_id"]}.", "purchases");
                var quantity = Math.Max((int?)purchase["quantity"] ?? 1, 1);
                subtotal += ((long)price["amount"] + ((long?)product["shipping_fee"]?["amount"] ?? 0)) * quantity;
                currency ??= (string)price["currency_code"];
                items.Add(new JsonObject { ["product_type"] = type, ["product_id"] = (long)product["id"], ["quantity"] = quantity, ["unit_price"] = Nodes.Copy(price) });
            }

            long discount = 0;
            if (!string.IsNullOrWhiteSpace(promocode))
            {
                var error = FindPromocode(call, promocode, purchases, out var code);
                if (error != null)
                    return error;
                discount = (long?)code["amount_off"] ?? subtotal * ((long?)code["percentage_off"] ?? 0) / 100;
            }

            var orders = call.Data.Root["orders"] as JsonArray ?? (JsonArray)(call.Data.Root["orders"] = new JsonArray());
            var order = new JsonObject
            {
                ["id"] = NextId(call.Data, "orders", 5001),
                ["user_id"] = userId,
                ["buyer_id"] = call.Session.UserId,
                ["items"] = items,
                ["subtotal"] = Money(subtotal, currency),
                ["discount"] = Money(Math.Min(discount, subtotal), currency),
                ["total"] = Money(Math.Max(subtotal - discount, 0), currency),
                ["promocode"] = promocode,
                ["subscription"] = subscription,
                ["location_id"] = Nodes.Copy(call.Json["location_id"]),
                ["status"] = "pending",
                ["created_at"] = DateTime.UtcNow.ToString("o")
            };
            orders.Add(order);

            var server = $"{call.Context.Request.Scheme}://{call.Context.Request.Host}";
            var notPackage = items.Any(x => (string)x["product_type"] is "topup_product" or "content_provider_product");
            var layouts = ((call.Club["payment_layouts"] as JsonArray) ?? new JsonArray()).OfType<JsonObject>()
                .Where(x => !(notPackage && (string)x["flow"] == "api"))
                .Select(x =>
                {
                    var layout = Nodes.Pick(x, "payment_provider", "flow", "valid", "tos", "redirect_url");
                    layout["redirect_url"] = ((string)x["redirect_url"])?.Replace("{server}", server).Replace("{order_id}", order["id"].ToString());
                    if ((string)x["payment_provider"] == "wallet")
                        layout["valid"] = UserWallets(call.Data, call.Session.UserId).Any();
                    return (JsonNode)layout;
                }).ToArray();
            return Reply.Ok(new JsonObject
            {
                ["payment_intent"] = new JsonObject { ["order_id"] = Nodes.Copy(order["id"]), ["payment_layouts"] = new JsonArray(layouts) }
            });
        }

        static string ProductResource(string productType) => productType switch
        {
            "service_package" => "service_packages",
            "bundle" => "bundles",
            "topup_product" => "topup_products",
            _ => "content_provider_products"
        };

        /// <summary>The signed-in member's pending order named in {key: {order_id}}; else the error reply.</summary>
        static Reply PendingOrder(Call call, string key, out JsonObject order)
        {
            var id = (long?)call.Value(key, "order_id");
            order = call.Data.All("orders").FirstOrDefault(x => (long?)x["id"] == id && (long?)x["buyer_id"] == call.Session.UserId);
            if (order == null)
                return Reply.Error(404, "No such order.", "order_id");
            if ((string)order["status"] != "pending")
                return Reply.Error(422, "This order is not waiting for payment.", "order_id");
            return null;
        }

        /// <summary>Pays the order from the member's wallet, which must hold its total.</summary>
        static Reply WalletCheckout(Call call)
        {
            var error = PendingOrder(call, "wallet", out var order);
            if (error != null)
                return error;
            if (order["items"].AsArray().Any(x => (string)x["product_type"] == "topup_product"))
                return Reply.Error(422, "A top-up can't be paid from the wallet.", "order_id");
            var wallet = UserWallets(call.Data, call.Session.UserId).FirstOrDefault();
            var total = (long)order["total"]["amount"];
            if (wallet == null || (long)wallet["amount"] < total)
                return Reply.Error(422, "Not enough balance in the wallet.", "wallet", "insufficient_funds");
            wallet["amount"] = (long)wallet["amount"] - total;
            return Paid(call, order, "wallet");
        }

        /// <summary>A cash order stays unpaid: the member pays at the desk, and only then gets what it holds.</summary>
        static Reply CashCheckout(Call call)
        {
            var error = PendingOrder(call, "cash", out var order);
            if (error != null)
                return error;
            order["status"] = "awaiting_cash";
            order["payment_provider"] = "cash";
            return Reply.Ok(new JsonObject { ["order"] = new JsonObject { ["id"] = (long)order["id"] } });
        }

        /// <summary>Charges the new card's payment method or the stored card through the Stripe stand-in.</summary>
        static Reply StripeCheckout(Call call)
        {
            var error = PendingOrder(call, "stripe", out var order);
            if (error != null)
                return error;
            var method = (string)call.Value("stripe", "payment_method_token");
            if (call.Value("stripe", "credit_card_id") != null)
                method = (string)call.User["credit_card"]?["payment_method"];
            var refusal = StripeStandIn.Charge(method, (long)order["total"]["amount"]);
            if (refusal != null)
                return Reply.Error(402, refusal, "stripe", "card_declined");
            return Paid(call, order, "stripe");
        }

        /// <summary>Stores the card of a Stripe payment method as the member's card (the profile's credit_card).</summary>
        static Reply SaveCreditCard(Call call)
        {
            var card = StripeStandIn.Find((string)call.Value("stripe", "token"));
            if (card == null)
                return Reply.Error(422, "No such card.", "token");
            call.User["credit_card"] = new JsonObject
            {
                ["id"] = 5400 + call.Session.UserId,
                ["title"] = $"{card.Brand} **** {card.Last4} {Shapes.Name(call.User)}",
                ["payment_method"] = card.Id
            };
            return Reply.Ok();
        }

        /// <summary>Marks the order paid and gives its buyer what it holds: packages (a bundle's too) and wallet credit.</summary>
        static Reply Paid(Call call, JsonObject order, string provider)
        {
            order["status"] = "paid";
            order["payment_provider"] = provider;
            var userId = (long)order["user_id"];
            foreach (var item in order["items"].AsArray().OfType<JsonObject>())
            {
                var type = (string)item["product_type"];
                var product = call.Data.Find(ProductResource(type), (long)item["product_id"]);
                var quantity = (int)item["quantity"];
                if (type == "topup_product")
                {
                    var wallet = call.Data.All("wallets").FirstOrDefault(x => (long?)x["user_id"] == userId);
                    if (wallet != null)
                        wallet["amount"] = (long)wallet["amount"] + (long)item["unit_price"]["amount"] * quantity;
                }
                var packageIds = type == "service_package" ? new[] { (long)product["id"] }
                    : type == "bundle" ? Nodes.Ids(product["service_package_ids"]).ToArray() : new long[0];
                for (var i = 0; i < quantity; i++)
                    foreach (var packageId in packageIds)
                        Give(call.Data, userId, call.Data.Find("service_packages", packageId), (long)order["id"]);
            }
            return Reply.Ok(new JsonObject { ["order"] = new JsonObject { ["id"] = (long)order["id"] } });
        }

        /// <summary>A new client service package of the member, with the package's credits and expiry.</summary>
        static void Give(ClubData data, long userId, JsonObject package, long orderId)
        {
            var now = DateTime.UtcNow;
            DateTime? validUntil = null;
            if ((bool?)package["expirable"] == true)
            {
                var count = (int?)package["expires_in"] ?? 0;
                validUntil = (string)package["expires_period_type"] switch
                {
                    "day" => now.AddDays(count),
                    "week" => now.AddDays(7 * count),
                    _ => now.AddMonths(count)
                };
            }
            var held = data.Root["client_service_packages"] as JsonArray ?? (JsonArray)(data.Root["client_service_packages"] = new JsonArray());
            held.Add(new JsonObject
            {
                ["id"] = NextId(data, "client_service_packages", 5501),
                ["user_id"] = userId,
                ["service_package_id"] = (long)package["id"],
                ["service_ids"] = Nodes.Copy(package["service_ids"]),
                ["credits_total"] = Nodes.Copy(package["credits"]),
                ["credits_used"] = 0L,
                ["assigned_at"] = now.ToString("o"),
                ["valid_until"] = validUntil?.ToString("o"),
                ["paused"] = false,
                ["refunded"] = false,
                ["pause_allowance_used"] = 0L,
                ["order_id"] = orderId
            });
        }

        #endregion

        #region Packages held

        /// <summary>The member's packages, filtered by unified_filters (status: active | expired, refunded).</summary>
        static Reply ClientPackages(Call call)
        {
            var status = (string)call.Value("unified_filters", "status");
            var refunded = (bool?)call.Value("unified_filters", "refunded");
            var now = DateTime.UtcNow;
            var packages = call.Data.All("client_service_packages").Where(x =>
                (long?)x["user_id"] == call.Session.UserId &&
                (refunded == null || ((bool?)x["refunded"] ?? false) == refunded) &&
                (status == null || status == "none" || (status == "active") == !Expired(x, now))).ToList();
            var list = call.Page(packages).Select(x => (JsonNode)ClientPackage(call, x)).ToArray();
            return Reply.Ok(new JsonObject { ["client_service_packages"] = new JsonArray(list), ["count"] = packages.Count });
        }

        /// <summary>The member's live packages (not expired, not refunded).</summary>
        public static IEnumerable<JsonObject> Held(ClubData data, long userId) => data.All("client_service_packages")
            .Where(x => (long?)x["user_id"] == userId && (bool?)x["refunded"] != true && !Expired(x, DateTime.UtcNow));

        static bool Expired(JsonObject held, DateTime now) => held["valid_until"] != null && DateTime.Parse((string)held["valid_until"]).ToUniversalTime() < now;

        /// <summary>Serialize.ClientServicePackage.Show</summary>
        static JsonObject ClientPackage(Call call, JsonObject held)
        {
            var package = call.Data.Find("service_packages", (long?)held["service_package_id"]);
            return new JsonObject
            {
                ["id"] = (long)held["id"],
                ["service_package"] = package == null ? null : PackageShow(call, package),
                ["assigned_at"] = Nodes.Copy(held["assigned_at"]),
                ["expires_at"] = Nodes.Copy(held["valid_until"]),
                ["total_credits"] = Nodes.Copy(held["credits_total"]),
                ["used_credits"] = Nodes.Copy(held["credits_used"]),
                ["paused"] = Paused(held),
                ["pause_start_on"] = Nodes.Copy(held["pause_start_on"]),
                ["pause_end_on"] = Nodes.Copy(held["pause_end_on"]),
                ["pause_allowance_used"] = (long?)held["pause_allowance_used"] ?? 0,
                ["possible_pause_dates"] = new JsonArray(PauseDates(package, held).Select(x => (JsonNode)x.ToString("yyyy-MM-dd")).ToArray())
            };
        }

        static Reply OwnPackage(Call call, Func<JsonObject, Reply> handler)
        {
            var held = call.Data.All("client_service_packages").FirstOrDefault(x => (long?)x["id"] == call.RouteId() && (long?)x["user_id"] == call.Session.UserId);
            return held == null ? Reply.Error(404, "No such package.", "id") : handler(held);
        }

        /// <summary>True while today lies in the package's pause.</summary>
        static bool Paused(JsonObject held)
        {
            if (held["pause_start_on"] == null)
                return (bool?)held["paused"] ?? false;
            var today = DateTime.UtcNow.Date;
            return DateTime.Parse((string)held["pause_start_on"]) <= today && today < DateTime.Parse((string)held["pause_end_on"]);
        }

        static long WeeksLeft(JsonObject package, JsonObject held) =>
            (string)package["pause_allowance_type"] == "endless" ? 1000 : ((long?)package["pause_allowance_limit"] ?? 0) - ((long?)held["pause_allowance_used"] ?? 0);

        /// <summary>The next four Mondays, for a pausable package that has no pause yet and weeks of allowance left.</summary>
        static IEnumerable<DateTime> PauseDates(JsonObject package, JsonObject held)
        {
            if (package == null || (bool?)package["pause_allowance_enabled"] != true || held["pause_start_on"] != null || WeeksLeft(package, held) <= 0)
                return Enumerable.Empty<DateTime>();
            var today = DateTime.UtcNow.Date;
            var monday = today.AddDays(((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7 is var d && d == 0 ? 7 : d);
            return Enumerable.Range(0, 4).Select(i => monday.AddDays(7 * i));
        }

        /// <summary>Pauses the package {pause: {since, duration (weeks)}} from one of its possible dates; its expiry moves on as long.</summary>
        static Reply Pause(Call call, JsonObject held)
        {
            var package = call.Data.Find("service_packages", (long?)held["service_package_id"]);
            var since = DateTime.TryParse((string)call.Value("pause", "since"), out var s) ? s.Date : DateTime.MinValue;
            var weeks = (long?)call.Value("pause", "duration") ?? 0;
            if (!PauseDates(package, held).Contains(since))
                return Reply.Error(422, "The package can't be paused from that date.", "since");
            if (weeks < 1 || weeks > WeeksLeft(package, held))
                return Reply.Error(422, "The pause is longer than the allowance left.", "duration");
            held["pause_start_on"] = since.ToString("yyyy-MM-dd");
            held["pause_end_on"] = since.AddDays(7 * weeks).ToString("yyyy-MM-dd");
            held["pause_allowance_used"] = ((long?)held["pause_allowance_used"] ?? 0) + weeks;
            MoveExpiry(held, 7 * weeks);
            held["paused"] = Paused(held);
            return Reply.Ok(new JsonObject { ["client_service_package"] = ClientPackage(call, held) });
        }

        /// <summary>Ends the package's pause; the weeks not yet used go back to the allowance, and the expiry with them.</summary>
        static Reply Unpause(Call call, JsonObject held)
        {
            if (held["pause_start_on"] == null)
                return Reply.Error(422, "The package is not paused.", "id");
            var start = DateTime.Parse((string)held["pause_start_on"]);
            var end = DateTime.Parse((string)held["pause_end_on"]);
            var from = DateTime.UtcNow.Date > start ? DateTime.UtcNow.Date : start;
            var unusedDays = Math.Max((end - from).Days, 0);
            held["pause_allowance_used"] = Math.Max(((long?)held["pause_allowance_used"] ?? 0) - unusedDays / 7, 0);
            MoveExpiry(held, -unusedDays);
            held.Remove("pause_start_on");
            held.Remove("pause_end_on");
            held["paused"] = false;
            return Reply.Ok(new JsonObject { ["client_service_package"] = ClientPackage(call, held) });
        }

        static void MoveExpiry(JsonObject held, long days)
        {
            if (held["valid_until"] != null)
                held["valid_until"] = DateTime.Parse((string)held["valid_until"]).ToUniversalTime().AddDays(days).ToString("o");
        }

        #endregion

        #region Helpers

        public static JsonObject Money(long amount, string currency) => new JsonObject { ["amount"] = amount, ["currency_code"] = currency ?? "GBP" };

        static Reply Found(Call call, string resource, string key, Func<JsonObject, JsonObject> shape)
        {
            var item = call.Data.Find(resource, call.RouteId());
            return item == null || (long?)item["club_id"] != (long?)call.Club["id"]
                ? Reply.Error(404, "Not found.", "id")
                : Reply.Ok(new JsonObject { [key] = shape(item) });
        }

        static bool Matches(JsonObject item, string fulltext) =>
            string.IsNullOrWhiteSpace(fulltext) || ((string)item["name"] ?? "").Contains(fulltext.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>True when no id is asked for, the item names none, or it names this one.</summary>
        static bool AnyOrNone(JsonNode ids, long? id) => id == null || !Nodes.Ids(ids).Any() || Nodes.Ids(ids).Contains(id.Value);

        public static long NextId(ClubData data, string resource, long first) =>
            Math.Max(first, data.All(resource).Select(x => (long?)x["id"] ?? 0).DefaultIfEmpty(0).Max() + 1);

        #endregion
    }
}
