/*
 * Shows a bottom-anchored popup for adding credit to the user's first wallet. The constructor
 * builds the form, and LoadPopupAsync fetches the wallets. OnPopupLoaded then fills the title,
 * balance and currency labels from that wallet. Typing in the amount entry enables the confirm
 * button. OnConfirm checks the minimum, fetches one top-up product and passes it with the amount
 * to PurchaseService, whose success callback closes the popup. _busyLayout holds the confirm
 * button and shows the loading state during both the wallet fetch and the purchase.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Member.Base.Api.Controllers.Products;
using Member.Base.Api.Controllers.Users;
using Member.Base.Services;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Utils;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.Products.Index;
using WalletIndex = Member.Base.Api.Models.Serialize.Wallet.Index;

namespace Member.Base.Popups
{
    public class TopUpPopup : BasePopup
    {
        private WalletIndex _wallet;
        private Label _titleLabel;
        private Label _subTitleLabel;
        private ExtendedEntry _amountEntry;
        private Label _statusLabel;
        private Label _notesLabel;
        private LoadingStackLayout _busyLayout;
        private Label _currencyLabel;
        private Button _confirmButton;

        public TopUpPopup() : base(true)
        {
            
            // The base rows and columns are cleared so that the popup's own grids decide the
            // layout.
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            
            var grid = new Grid();
            grid.SetStyleClass("DetailLayout");
            
            var topLine = new BoxView();
            topLine.SetStyleClass("TopLine");
            
            _titleLabel = new Label();
            _titleLabel.SetStyleClass("TitleLabel");
            
            _currencyLabel = new Label();
            _currencyLabel.SetStyleClass("CurrencyLabel");
            
            _subTitleLabel = new Label();
            _subTitleLabel.SetStyleClass("SubTitleLabel");
            
            _amountEntry = new ExtendedEntry {Placeholder = "Top up amount"};
            _amountEntry.SetStyleClass("AmountEntry");
            _amountEntry.TextChanged += AmountEntryOnTextChanged;
            
            _statusLabel = new Label();
            _statusLabel.SetStyleClass("StatusLabel");
            
            _notesLabel = new Label { Text = "- Minimum top up is £30\n- All credit expires 6 months after your last top up" };
            _notesLabel.SetStyleClass("NotesLabel");
            
            _confirmButton = new Button {Text = "CONFIRM", IsEnabled = false };
            _confirmButton.Clicked += OnConfirm;
            _confirmButton.SetStyleClass("ConfirmButton");
            
            _busyLayout = new LoadingStackLayout();
            _busyLayout.Children.Add(_confirmButton);
            
            // Children.Add(view, column, row) places the currency symbol in column 0 of row 2,
            // beside the entry in column 1, and puts the status message under the entry in row 3.
            grid.Children.Add(_titleLabel);
            grid.Children.Add(_subTitleLabel, 0, 1);
            grid.Children.Add(_currencyLabel, 0, 2);
            grid.Children.Add(_amountEntry, 1, 2);
            grid.Children.Add(_statusLabel, 1, 3);
            grid.Children.Add(_notesLabel, 0, 4);

            // The title, subtitle and notes span all three columns, while the status label spans
            // only the two columns that start at the entry.
            Grid.SetColumnSpan(_titleLabel, 3);
            Grid.SetColumnSpan(_subTitleLabel, 3);
            Grid.SetColumnSpan(_statusLabel, 2);
            Grid.SetColumnSpan(_notesLabel, 3);

            var rootLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.White,
                Children = 
                {
                    topLine, 
                    grid,
                    _busyLayout
                }
            };
            
            // The overlay and the existing content are detached before the overlay is re-added to
            // baseGrid. Because rootLayout is added after the overlay, the white panel draws above
            // it, and the whole stack scrolls inside the ScrollView.
            Children.Remove(_overlayView);
            Children.Remove(Content);
            
            var baseGrid = new Grid();
            baseGrid.Children.Add(_overlayView);
            baseGrid.Children.Add(rootLayout);
            
            Children.Add(new ScrollView { Content = baseGrid });
        }

        protected override async Task LoadPopupAsync()
        {
            // If the request fails, or returns no wallets, _wallet stays null and the labels are
            // left unset.
            _busyLayout.IsLoading = true;

            var newResponse = await new WalletsController().IndexAsync();
            if (newResponse.IsSuccessStatusCode)
            {
                _wallet = newResponse.Wallets.FirstOrDefault();
            }

            _busyLayout.IsLoading = false;
        }

        /// <summary>
        /// Depends on LoadPopupAsync having already stored _wallet.
        /// </summary>
        protected override void OnPopupLoaded()
        {
            if (_wallet != null)
            {
                _titleLabel.Text = $"TOP UP YOUR {_wallet.Name}";
                _subTitleLabel.Text = $"Your current balance is { _wallet.WalletBalance.GetPrettyPrice() }";
                _currencyLabel.Text = MoneyHelper.GetCurrencySymbol(_wallet.WalletBalance.CurrencyCode);
            }
        }

        /// <summary>
        /// TryParse leaves amount at 0 for empty, non-numeric, decimal or overflowing text. For
        /// example, "30" passes the check, while "29", "30.5" or "abc" fall through to "Amount
        /// below minimum".
        /// </summary>
        private async void OnConfirm(object sender, EventArgs e)
        {
            int.TryParse(_amountEntry.Text, out var amount);

            var statusText = string.Empty;
            
            if (amount >= 30)
            {
                _busyLayout.IsLoading = true;

                // Only the first top-up product is needed, so the request limits the result count
                // to 1.
                var productRequest = new Index.Request()
                {
                    Limit = new Index.Limit()
                    {
                        Count = 1
                    }
                };
            
                // A null TopupProducts list and an empty list both give a null product, which
                // shows "Server Error".
                var product = (await new ProductsController().IndexAsync(productRequest)).TopupProducts?.FirstOrDefault();
                if (product != null)
                {
                    var service = Resolver.Resolve<PurchaseService>();
                    // The callback is set before the purchase starts, so a successful order closes
                    // the popup, using PopupResult.Cancel as its result.
                    service.SuccessCallback = async (order) =>
                    {
                        await Close(PopupResult.Cancel);
                    };

                    await service.PurchaseTopupProduct(product, amount);
                }
                else
                {
                    statusText = "Server Error";
                }
            }
            else
            {
                statusText = "Amount below minimum";
            }

            // Every path reaches this point. After a purchase the status is cleared, otherwise it
            // shows the error, and the loading state is turned off.
            _statusLabel.Text = statusText;
            _busyLayout.IsLoading = false;
        }

        /// <summary>
        /// Any non-blank text enables confirm, since the value is only checked in OnConfirm.
        /// Clearing the status removes an old error as soon as the user edits the amount.
        /// </summary>
        private void AmountEntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            _confirmButton.IsEnabled = !string.IsNullOrWhiteSpace(e.NewTextValue);
            _statusLabel.Text = string.Empty;
        }
    }
}
