/*
 * Shows a payment transaction as a vertical stack of product name, quantity and total, followed by
 * a separator. The labels are created with the object, SetupUI stacks them, and OnModelUpdated
 * fills their text from a Money model. Each text is prefixed with a caption from the lazily
 * resolved Localization.
 */
using System;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.ViewModels;
using App.Platform.Utils;
using Member.Base.Api.Models.Serialize.PaymentTransaction;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionTransactionItem))]
    public class CollectionTransactionItem : CollectionViewCell
    {
        private Localization _localization;

        public Localization Localization
        {
            // Resolved from the container on first access and cached in the field for later reads.
            get { return _localization ?? (_localization = Resolver.Resolve<Localization>()); }
        }

        public Label Name { get; } = new Label {StyleClass = new[] {"TransactionCellStackLayoutLabel"}};
        public Label Quantity { get; } = new Label {StyleClass = new[] {"TransactionCellStackLayoutLabel"} };
        public Label Total { get; } = new Label {StyleClass = new[] {"TransactionCellStackLayoutLabel"}};

        /// <summary>
        /// The labels are created by their initialisers, which run before the base constructor
        /// calls this, so they exist before they are placed in the layout here.
        /// </summary>
        protected override void SetupUI()
        {
            var separator = new ContentView {StyleClass = new[] { "Separator" }};

            var layout = new StackLayout
            {
                StyleClass = new[] { "TransactionCellStackLayout" },
                Children =
                {
                    Name,
                    Quantity,
                    Total,
                    separator
                }
            };

            Content = layout;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);

            var money = model.GetModelFromObject<Money>();
            if (money != null)
            {
                Name.Text = UIConfig.ToUpperIfConfigured(money.ProductName);
                Quantity.Text = $"{Localization.TransactionsHistoryPage.Quantity} {money.Quantity}";
                // The sign is dropped by writing the absolute value back into the model itself, so
                // an amount of -25 becomes 25 there as well as on screen.
                if (money.Total != null)
                    money.Total.Amount = Math.Abs(money.Total.Amount);
                // A missing Total interpolates as an empty string, which leaves just the caption
                // followed by a space.
                Total.Text = $"{Localization.TransactionsHistoryPage.Total} {money.Total?.GetPrettyPrice()}";
            }
        }
    }
}
