/*
 * Carries what a payment page needs for one checkout: the order, product and price data, the
 * provider layout, and a callback to run once payment succeeds.
 */
using App.Platform.Forms.Pages;
using Brasalia.Core.Api.Fields;
using Member.Base.Api.Models;
using Member.Base.Api.Models.Serialize.Order;
using Member.Base.Api.Models.Serialize.Purchase;
using System;
using System.Collections.Generic;

namespace Member.Base.Pages.Payment
{
    public class PaymentPageIntent : EmptyIntent
    {
        public PaymentIntent PaymentIntent { get; set; }
        public PaymentLayout PaymentLayout { get; set; }
        public Action<Purchased> OnSuccess { get; set; }
        public List<Form> Purchases { get; set; }
        public PurchaseProduct Product { get; set; }
        public Money MoneyOff { get; set; }
        /// <summary>
        /// When set, GoCardlessPaymentPage skips the redirect flow and subscribes with this mandate
        /// directly.
        /// </summary>
        public string PayWithMandate { get; set; }
        public bool Subscribable { get; set; }
    }

    public class PurchaseProduct
    {
        public string Name { get; set; }
        public Money Price { get; set; }
        public Money CustomPrice { get; set; }
        public bool IsFree { get; set; }
    }
}
