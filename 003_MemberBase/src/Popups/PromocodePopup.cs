/*
 * Shows a bottom purchase sheet with the product name and price, a promo code entry with an apply
 * button, a status line, and a confirm button that closes with an Ok result. Applying sends the
 * code with Purchases to PromocodesController.ApplyAsync. A successful response with a discount id
 * sets MoneyOff, rewrites the price and keeps the entry locked. A failure shows an error and
 * re-enables the entry. The base overlay and content are moved into one grid inside a scroll view.
 */
using System.Collections.Generic;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Utils;
using Brasalia.Core.Api.Fields;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Serialize.Discount;
using Member.Base.Api.Models.Serialize.Users.Promocodes.Apply;
using Member.Base.Pages.Payment;
using Xamarin.Forms;

namespace Member.Base.Popups
{
    public class PromocodePopup : BasePopup
    {
        private Label _subTitleLabel;
        private ExtendedEntry _promocodeEntry;
        private Label _statusLabel;
        private Button _applyButton;
        private LoadingStackLayout _applyLoadingLayout;
        private Label _priceLabel;

        private PurchaseProduct _product;

        /// <summary>
        /// Sent with each apply request, so it must be set before apply is tapped.
        /// </summary>
        public List<Api.Models.Serialize.Purchase.Form> Purchases { get; set; }
        /// <summary>
        /// Null until a successful apply on a product with a Price. It holds the amount taken off,
        /// not the new price.
        /// </summary>
        public Money MoneyOff { get; private set; }
        public string PromocodeText => _promocodeEntry.Text;

        public string PaidByText
        {
            set => _subTitleLabel.Text = value;
        }

        public PromocodePopup(PurchaseProduct product) : base(true)
        {
            _product = product;

            // Shows CustomPrice when present, else Price, else the localized free text. The
            // discount math in UpdateDiscount uses Price only.
            var priceString =
                _product.CustomPrice is null ? _product.Price is null ? Resolver.Resolve<Localization>().ClientServicePackagesPage.Free : _product.Price.GetPrettyPrice() : _product.CustomPrice.GetPrettyPrice();

            ColumnDefinitions.Clear();
            RowDefinitions.Clear();

            var detailLayout = new Grid();
            detailLayout.SetStyleClass("DetailLayout");

            var topLine = new BoxView();
            topLine.SetStyleClass("TopLine");

            var titleLabel = new Label
            {
                Text = _product.Name
            };
            titleLabel.SetStyleClass("TitleLabel");

            _priceLabel = new Label
            {
                Text = priceString
            };
            _priceLabel.SetStyleClass("PriceLabel");

            _subTitleLabel = new Label
            {
                Text = "Paid by stored card"
            };
            _subTitleLabel.SetStyleClass("SubTitleLabel");

            _promocodeEntry = new ExtendedEntry
            {
                Placeholder = "Got a promo code?"
            };
            _promocodeEntry.SetStyleClass("PromocodeEntry");
            _promocodeEntry.TextChanged += CodeEntryOnTextChanged;

            _applyButton = new Button
            {
                Text = "APPLY", Command = new Command(EnterPromocode)
            };
            _applyButton.SetStyleClass("ApplyButton");

            _applyLoadingLayout = new LoadingStackLayout();
            _applyLoadingLayout.Children.Add(_applyButton);

            _statusLabel = new Label();
            _statusLabel.SetStyleClass("StatusLabel");

            var confirmButton = new Button {Text = "CONFIRM", Command = new Command(() => Close(PopupResult.Ok))};
            confirmButton.SetStyleClass("ConfirmButton");

            detailLayout.Children.Add(titleLabel);
            detailLayout.Children.Add(_priceLabel, 1, 0);
            detailLayout.Children.Add(_subTitleLabel, 0, 1);
            detailLayout.Children.Add(_promocodeEntry, 0, 2);
            detailLayout.Children.Add(_applyLoadingLayout, 1, 2);
            detailLayout.Children.Add(_statusLabel, 0, 3);

            var bottomLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.White
            };

            bottomLayout.Children.Add(topLine);
            bottomLayout.Children.Add(detailLayout);
            bottomLayout.Children.Add(confirmButton);

            // Takes the overlay and content out of the base children and stacks them in one grid
            // cell, so the bottom layout draws over the overlay and the whole sheet can scroll.
            Children.Remove(_overlayView);
            Children.Remove(Content);

            var viewGrid = new Grid();
            viewGrid.Children.Add(_overlayView);
            viewGrid.Children.Add(bottomLayout);

            Children.Add(new ScrollView {Content = viewGrid});
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Skips zero-sized layout passes. Once the popup is sized, the overlay's height is
            // matched to Content's height.
            if (width > 0 && height > 0)
            {
                _overlayView.HeightRequest = Content.Height;
            }
        }

        private async void EnterPromocode()
        {
            var code = _promocodeEntry.Text;

            // Ignores taps when the text is empty or the entry is disabled. The entry stays
            // disabled during a request and after a successful apply.
            if (string.IsNullOrEmpty(_promocodeEntry.Text) || !_promocodeEntry.IsEnabled)
                return;

            _applyLoadingLayout.IsLoading = true;
            _promocodeEntry.IsEnabled = false;

            var response = await new PromocodesController().ApplyAsync(new Request
            {
                Promocode = code, Purchases = Purchases
            });

            // A success status alone is not enough; the returned discount must also carry an id.
            if (response.IsSuccessStatusCode && response.Discount.Id is {})
            {
                UpdateDiscount(response.Discount);
                _statusLabel.Text = "Promo code applied!";
                _statusLabel.DeleteStyleClass("StatusLabelError");
            }
            else
            {
                _statusLabel.Text = "Promo code invalid or has expired";
                _statusLabel.AddStyleClass("StatusLabelError");
                _promocodeEntry.IsEnabled = true;
            }

            _applyLoadingLayout.IsLoading = false;
        }

        private void UpdateDiscount(Show discount)
        {
            // Clears any earlier discount first. When both PercentageOff and AmountOff are set,
            // AmountOff wins because it is assigned second. For example, a price of 50 with 20
            // percent off gives MoneyOff 10 and a label of 40, and an added AmountOff 5 would give
            // 5 and 45 instead. Without a Price, MoneyOff stays null and the label is unchanged.
            MoneyOff = null;

            if (_product?.Price is {} && discount is {})
            {
                if (discount.PercentageOff is {} percentageOff)
                {
                    MoneyOff = new Money {Amount = _product.Price.Amount * percentageOff / 100, CurrencyCode = _product.Price.CurrencyCode};
                }

                if (discount.AmountOff is {} amountOff)
                {
                    MoneyOff = new Money {Amount = amountOff, CurrencyCode = _product.Price.CurrencyCode};
                }

                if (MoneyOff is {})
                {
                    var priceAfterDiscount = _product.Price - MoneyOff;
                    _priceLabel.Text = priceAfterDiscount.GetPrettyPrice();
                }
            }
        }

        private void CodeEntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit clears the previous status message, and the apply button is enabled only
            // while the entry holds text.
            _applyButton.IsEnabled = e.NewTextValue.Length > 0;
            _statusLabel.Text = string.Empty;
        }
    }
}
