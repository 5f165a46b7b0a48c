/*
 * Lays out a payment transaction row as a grid of transaction id, total and paid date above a
 * full-width line, and fills it from a Money model. The total is shown as an absolute amount
 * through MoneyHelper. The date is shown as day-month-two-digit-year in the localization culture.
 */
using System;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Api.Models.Serialize.PaymentTransaction;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    [Provides(typeof(Member.Base.Cells.CollectionCells.CollectionTransactionItem))]
    public class CollectionTransactionItem : Member.Base.Cells.CollectionCells.CollectionTransactionItem
    {
        /// <summary>
        /// Created by their initialisers, which run before the base constructor calls SetupUI, so
        /// they exist before SetupUI adds them to the grid.
        /// </summary>
        public Label TransactionId { get; } = new Label
        {
            StyleClass = new[] { "TransactionCell" + nameof(StackLayout) + nameof(Label) },
            HorizontalTextAlignment = TextAlignment.Start
        };

        /// <summary>
        /// Right-aligned in the last column, opposite the left-aligned transaction id in the first.
        /// </summary>
        public Label Date { get; } = new Label
        {
            StyleClass = new[] { "TransactionCell" + nameof(StackLayout) + nameof(Label) },
            HorizontalTextAlignment = TextAlignment.End
        };

        protected override void SetupUI()
        {
            base.SetupUI();

            var layout = new Grid();
            layout.SetStyleClass(nameof(CollectionTransactionItem) + "Layout");

            var line = new BoxView();
            line.SetStyleClass("HorizontalLine");

            layout.Children.Add(TransactionId, 0, 0);
            layout.Children.Add(Total, 1, 0);
            layout.Children.Add(Date, 2, 0);
            layout.Children.Add(line);
            Grid.SetColumnSpan(line, 3);

            Content = layout;
        }

        protected override void OnModelUpdated(object model)
        {
            // The base update runs before the Frame values are written, so the values set below
            // are the ones left on these labels.
            base.OnModelUpdated(model);
            if (model != null)
            {
                if (model is Money transaction)
                {
                    TransactionId.Text = $"#{transaction.Id}";

                    // This overwrites the amount on the model object itself, so an amount of
                    // -12.50 is stored and shown as 12.50.
                    if (transaction.Total != null)
                        transaction.Total.Amount = Math.Abs(transaction.Total.Amount);
                    // A null Total, or a null result from GetPrettyPrice, leaves the label empty.
                    Total.Text = (transaction.Total == null ? null : MoneyHelper.GetPrettyPrice(transaction.Total)) ?? string.Empty;
                    // A null PaidAt gives null text and clears the date.
                    Date.Text = transaction.PaidAt?.ToString("dd-MM-yy", Localization.Culture);
                }
            }
        }
    }
}
