/*
 * Shows the member's saved card, billing address and shipping address, and lets them submit a new
 * card. LoadPageAsync fetches the profile and the country list, then fills the address labels and
 * the card view, and it is rerun whenever the page reappears so that changes made on the edit
 * pages show up. Tapping an address box opens the edit page with an intent naming which address to
 * edit. The toolbar Save turns the entered card details into a Stripe token through the resolved
 * IStripe service and sends that token, not the raw card number, to the server.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Platform.Api.Controllers.Users;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Profile.Show;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.CreditCards.Update;
using Member.Base.Views;
using Xamarin.Essentials;
using App.Platform;
using Member.Base.Api.Controllers.Lookups;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Services.PaymentsService;
using Brasalia.Core.Api.Fields;
using Xamarin.Forms.Internals;
using ProfileController = App.Platform.Api.Controllers.Users.ProfileController;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsBillingPage))]
    public class SettingsBillingPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Set while Save runs; Save checks it first and returns early when it is set.
        /// </summary>
        private bool _isLoading;
        public static bool IsAvailable { get; set; } = true;

        public CreditCardView CreditCardView { get; } = new CreditCardView();
        /// <summary>
        /// Profile returned by the last successful load; null until LoadPageAsync succeeds and
        /// replaced on each reload.
        /// </summary>
        public Form Model { get; set; }

        public Label BillingName { get; set; } = new Label();
        public Label BillingStreet { get; set; } = new Label();
        public Label BillingCity { get; set; } = new Label();
        public Label BillingCode { get; set; } = new Label();
        public Label BillingCountry { get; set; } = new Label();

        public Label ShippingName { get; set; } = new Label();
        public Label ShippingStreet { get; set; } = new Label();
        public Label ShippingCity { get; set; } = new Label();
        public Label ShippingCode { get; set; } = new Label();
        public Label ShippingCountry { get; set; } = new Label();

        /// <summary>
        /// The full card number is the four entry groups joined in order, e.g. "4242" + "4242" +
        /// "4242" + "4242"; an entry whose text is null adds nothing, because C# string
        /// concatenation treats null as empty.
        /// </summary>
        protected string CardNumber => CreditCardView.CardNumberEntry1.Text
                                     + CreditCardView.CardNumberEntry2.Text
                                     + CreditCardView.CardNumberEntry3.Text
                                     + CreditCardView.CardNumberEntry4.Text;

        protected override async Task LoadPageAsync()
        {
            // If the profile request fails, the page reports failure and stops, so labels from any
            // earlier load stay as they were.
            var response = await new ProfileController().ShowAsync();

            if (!response.IsSuccessStatusCode)
            {
                OnPageFailed();
                return;
            }

            Model = response.User;

            if (Model.CreditCard != null)
            {
                // Only the last space-separated word of the card title is shown, e.g. "Visa 4242"
                // yields "4242"; a null title shows an empty string.
                CreditCardView.ShowSavedCreditCard(Model.CreditCard.Title?.Split(' ').LastOrDefault() ?? string.Empty);
            }

            // The country list is only used to turn the profile's country ids into display names;
            // it is awaited straight away, so it does not run alongside the profile call.
            var countriesResponse = new CountriesController().IndexAsync();
            var countries = (await countriesResponse).Countries;


            // Trim removes the padding left by empty parts, e.g. no title gives " Smith", which
            // becomes "Smith"; double spaces inside the street line are not collapsed.
            BillingName.Text = $"{Model.Title} {Model.Name}".Trim();
            BillingStreet.Text = $"{Model.Address1} {Model.Address2} {Model.Address3}".Trim();
            BillingCity.Text = Model.Town;
            BillingCode.Text = Model.Postcode;
            // If the country list is null or has no entry with a matching id, the label text
            // becomes null and the label shows nothing.
            BillingCountry.Text = countries?.FirstOrDefault(c => c.Id == Model.CountryId)?.Name;

            // Called before ShippingAddress is read; the lines below use that address without a
            // null check.
            Model.PopulateShippingAddress();
            var shAddress = Model.ShippingAddress;

            ShippingName.Text = $"{shAddress.Title} {shAddress.Name}".Trim();
            ShippingStreet.Text = $"{shAddress.Address1} {shAddress.Address2} {shAddress.Address3}".Trim();
            ShippingCity.Text = shAddress.Town;
            ShippingCode.Text = shAddress.Postcode;
            ShippingCountry.Text = countries?.FirstOrDefault(c => c.Id == shAddress.CountryId)?.Name;

            // Runs after the fields are filled, on every load, including each reload when the page
            // reappears.
            CreditCardView.InitBillingEntriesSubscriptions();
        }

        protected override async void OnPageReappearing()
        {
            base.OnPageReappearing();

            //We need to reload cause of changes in selected credit card
            await LoadPageAsync().ConfigureAwait(false);
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            Title = Localization.SettingsBillingPage.Title;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // The page body is the scrollable card and address section above a bottom bar that
            // holds the button to the transaction history.
            Content = new StackLayout
            {
                Children =
                {
                    GetAddressItemsScroll(),
                    new StackLayout
                    {
                        StyleClass = new[]{"BottomButtonLayout"},
                        Children =
                        {
                            new ExtendedButton
                            {
                                StyleClass = new[]{"BottomButtonLayoutExtendedButton"},
                                Text = Localization.SettingsBillingPage.AllTransactionsButton,
                                Command = new AsyncCommand(async () => await NavigationService.NavigateToAsync<TransactionsHistoryPage>(true))
                            }
                        }
                    }
                }
            };

        }

        /// <summary>
        /// Overridable; the default stacks the card view, then the billing box, then the shipping
        /// box, each wired to open the edit page for its own address type.
        /// </summary>
        protected virtual View GetAddressItemsScroll()
        {
            var scrollview = new ScrollView();
            scrollview.Content = new StackLayout
            {
                StyleClass = new[]{"ContentLayout"},
                Children =
                {
                    new StackLayout
                    {
                        StyleClass = new[]{"ContentLayoutCreditCardLayout"},
                        Children =
                        {
                            CreditCardView
                        }
                    },
                    //BillingAddress
                    GetAddressView(Localization.SettingsBillingPage.BillingAddress,
                        GetGoToEditAddressPageCommand(EditBillingAddressIntentType.Billing),
                        BillingName,
                        BillingStreet,
                        BillingCity,
                        BillingCode,
                        BillingCountry),
                    //ShippingAddress
                    GetAddressView(
                        Localization.SettingsBillingPage.ShippingAddress,
                        GetGoToEditAddressPageCommand(EditBillingAddressIntentType.Shipping),
                        ShippingName,
                        ShippingStreet,
                        ShippingCity,
                        ShippingCode,
                        ShippingCountry)
                }
            };

            return scrollview;
        }

        /// <summary>
        /// Builds a tappable bordered box with a bold title, the given labels in order, and an
        /// image. The labels are the page's own label fields, so text set by later loads appears in
        /// the box without rebuilding it.
        /// </summary>
        protected View GetAddressView(string title, ICommand command, params Label[] labels)
        {
            var labelsStack = new StackLayout
            {
                StyleClass = new[]{"ContentLayoutBorderViewStackLayoutStackLayout"},
                Children =
                {
                    new Label
                    {
                        Text = title, 
                        FontAttributes = FontAttributes.Bold
                    }
                }
            };

            labels.ForEach(x => labelsStack.Children.Add(x));

            var adressView = new ContentView
            {
                StyleClass = new[]{"ContentLayoutBorderView"},
                ClassId = "BorderView",
                Content = new StackLayout
                {
                    StyleClass = new[]{"ContentLayoutBorderViewStackLayout"},
                    Children = 
                    {
                        labelsStack,
                        new Image
                        {
                            StyleClass = new[]{"ContentLayoutBorderViewImage"}
                        }
                    }
                }
            };

            // The recognizer is attached to the outer container rather than to the separate
            // labels.
            adressView.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = command
            });

            return adressView;
        }


        protected override void SetupToolbar()
        {
            // Command wraps the async void Save, so the tap handler returns before the save
            // finishes.
            ToolbarElements.Add(new Button
            {
                StyleClass = new[]{"ToolbarLayoutButtonToolbarRectangleButton"},
                ClassId = "ToolbarRectangleButton",
                Command = new Command(Save),
                Text = Localization.SettingsProfilePage.SaveButtonText
            });
        }

        /// <summary>
        /// async void, so the catch below handles failures from parsing, tokenization or the update
        /// call and turns them into the generic update error alert.
        /// </summary>
        protected async void Save()
        {
            try
            {
                // A tap while _isLoading is set returns without starting another token request.
                if(_isLoading)
                {
                    return;
                }

                _isLoading = true;

                // Month and year are parsed as whole numbers; empty or non-numeric text throws,
                // which lands in the catch and shows the generic update error.
                var month = long.Parse(CreditCardView.CardExpirationDateMonth.Text);
                var year = long.Parse(CreditCardView.CardExpirationDateYear.Text);

                // The card number, expiry and CVC go only to the Stripe service; the server
                // receives just the returned token.
                var stToken = await
                    Resolver.Resolve<IStripe>().CreatePaymentMethodToken(CardNumber, month, year, CreditCardView.CardCVC.Text);

                // A null token means tokenization failed: the alert is shown, no update request is
                // made, and the finally block still clears the flag.
                if (stToken == null)
                {
                    await DisplayAlert(null, GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.ErrorFailedToCreateStripeToken), Localization.EditCreditCardPage.Ok);
                    return;
                }

                var response = await new CreditCardsController().UpdateAsync(new Request
                {
                    Stripe = new Request.StripeHash
                    {
                        Token = stToken
                    }
                });

                // Any non-success status gives the update error text, otherwise the success text.
                // No reload happens here, so the saved card shown stays as loaded until the page
                // reappears.
                var alertText = !response.IsSuccessStatusCode
                    ? Localization.EditCreditCardPage.ErrorDuringUpate
                    : Localization.EditCreditCardPage.UpdateSuccessfullAlertText;

                await DisplayAlert(null, GlobalConfig.ToUpperPopUpIfConfigured(alertText),
                    Localization.EditCreditCardPage.Ok);
            }
            catch
            {
                await DisplayAlert(null, GlobalConfig.ToUpperPopUpIfConfigured(Localization.EditCreditCardPage.ErrorDuringUpate),
                    Localization.EditCreditCardPage.Ok);
            }
            finally
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// Each tap builds a fresh intent carrying the address type, so one edit page class serves
        /// both the billing and the shipping box.
        /// </summary>
        protected ICommand GetGoToEditAddressPageCommand(EditBillingAddressIntentType type)
        {
            return new AsyncCommand(async () => await NavigationService.NavigateToAsync<EditBillingAddressIntent, SettingsEditBillingAddressPage>(new EditBillingAddressIntent { Type = type }, true));
        }
    }
}
