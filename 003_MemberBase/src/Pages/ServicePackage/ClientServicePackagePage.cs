/*
 * Shows one client service package, fetched by its id, and lets the client buy it. The caller sets
 * ModelId before loading. LoadPageAsync then fetches the package into Model, and OnPageLoaded
 * fills the labels built in SetupControls and chooses which sections are visible. SetupLayout
 * stacks the title, description, expiration, price and buy sections. The buy button passes the
 * same Model that OnPageLoaded displayed to PurchaseService.
 */
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Services;
using Xamarin.Forms;

namespace Member.Base.Pages.ServicePackage
{
    [Provides(typeof(ClientServicePackagePage))]
    public class ClientServicePackagePage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Id of the package to fetch; the list page assigns it in its navigation callback before
        /// this page loads.
        /// </summary>
        public long ModelId { get; set; }
        /// <summary>
        /// Package returned by the show request; when it is null, OnPageLoaded fails the page
        /// instead of filling the labels.
        /// </summary>
        public Api.Models.Serialize.ClientServicePackage.Show Model { get; set; }
        public Label TitleLabel { get; set; }
        public Label DescriptionLabel { get; set; }
        public Label ExpirationLabel { get; set; }
        public StackLayout ExpirationLayout { get; set; }
        public StackLayout PriceStackLayout { get; set; }
        public Label PriceValueLabel { get; set; }
        public Label PriceTitleLabel { get; set; }

        protected override void SetupControls()
        {
            TitleLabel = new Label
            {
                ClassId = "Title",
            };

            DescriptionLabel = new Label()
            {
                StyleClass = new[] { "ScrollerLabel" },
                ClassId = "Description",
            };

            ExpirationLabel = new Label
            {
                ClassId = "Expiration",
            };

            PriceTitleLabel = new Label
            {
                ClassId = "PriceTitle",
            };

            PriceValueLabel = new Label
            {
                ClassId = "PriceValue",
            };

            // Wrapping the label lets OnPageLoaded hide or show the whole expiration section with
            // one IsVisible switch.
            ExpirationLayout = new StackLayout {
                ClassId = "Expiration",
                Children = {
                    ExpirationLabel
                }
            };

            // Title and value sit in one layout so that a package with no price hides both
            // together.
            PriceStackLayout = new StackLayout {
                ClassId = "Price",
                Children = {
                    PriceTitleLabel,
                    PriceValueLabel,
                }
            };

            // The field for this layout is declared further down; OnPageLoaded sets its visibility
            // from the package flags.
            BuyButtonLayout = new StackLayout
            {
                ClassId = "Buy",
                Children = {
                    new Button { 
                        ClassId = "Buy",
                        Text = Localization.ClientServicePackagePage.BuyButtonTitle,
                        Command = new Command( async () => await BuyServicePackage()),
                    },
                },
            };
        }

        /// <summary>
        /// PurchaseService is resolved on each tap and receives Model exactly as it was loaded.
        /// </summary>
        protected async Task BuyServicePackage() 
        {
            await Resolver.Resolve<PurchaseService>().PurchaseServicePackageProduct(Model);
        }

        protected override void SetupLayout()
        {
            Content = new StackLayout {
                Children = {
                    TitleLabel,
                    new StackLayout {
                        ClassId = "Description",
                        Children = { DescriptionLabel }
                    },
                    ExpirationLayout,
                    PriceStackLayout,
                    BuyButtonLayout,
                },
            };
        }

        protected StackLayout BuyButtonLayout;

        protected override async Task LoadPageAsync()
        {
            // Requests the package by ModelId with a null second argument and keeps only the
            // ClientServicePackage part of the response.
            this.Model = (await new Api.Controllers.Services.ClientServicePackagesController().ShowAsync(ModelId, null)).ClientServicePackage;
        }

        protected override void OnPageLoaded()
        {
            // Returning after OnPageFailed keeps every later line from reading through a null
            // model.
            if (Model == null)
            {
                this.OnPageFailed();
                return;
            }

            TitleLabel.Text = Model.ServicePackage.Name;
            DescriptionLabel.Text = Model.ServicePackage.Description;

            // An expirable package shows "title: count suffix". With ExpiresIn 3 and Week, this
            // gives the expiration title, ": 3 " and the weeks suffix. A period type outside
            // Month, Week and Day leaves the suffix empty.
            if (Model.ServicePackage.Expirable)
            {
                ExpirationLayout.IsVisible = true;
                var expiration = "";
                if (Model.ServicePackage.ExpiresPeriodType == Api.Models.Serialize.ServicePackage.ExpiresPeriodTypeEnum.Month)
                {
                    expiration = Localization.ClientServicePackagePage.ExpirationMonthsSuffix;
                }
                else if (Model.ServicePackage.ExpiresPeriodType == Api.Models.Serialize.ServicePackage.ExpiresPeriodTypeEnum.Week)
                {
                    expiration = Localization.ClientServicePackagePage.ExpirationWeeksSuffix;
                }
                else if (Model.ServicePackage.ExpiresPeriodType == Api.Models.Serialize.ServicePackage.ExpiresPeriodTypeEnum.Day)
                {
                    expiration = Localization.ClientServicePackagePage.ExpirationDaysSuffix;
                }
                ExpirationLabel.Text = $"{Localization.ClientServicePackagePage.ExpirationLabelTitle}: {Model.ServicePackage.ExpiresIn.ToString()} {expiration}";
            }
            else
            {
                ExpirationLayout.IsVisible = false;
            }

            // The price section is shown only when the base Price is set, even if a CustomPrice
            // exists.
            if (Model.ServicePackage.Price != null)
            {
                PriceStackLayout.IsVisible = true;
                PriceTitleLabel.Text = Localization.ClientServicePackagePage.PriceLabelTitle;
                // A non-null CustomPrice is formatted first. If CustomPrice is missing, or its
                // formatted result is null, the formatted base Price is used instead.
                PriceValueLabel.Text = (Model.ServicePackage.CustomPrice != null ? MoneyHelper.GetPrettyPrice(Model.ServicePackage.CustomPrice) : null) ?? MoneyHelper.GetPrettyPrice(Model.ServicePackage.Price);
            }
            else
            {
                PriceStackLayout.IsVisible = false;
            }

            // The buy section needs all four conditions: pause allowance off, a price set, the
            // package not disabled, and Client listed in UserVisibility. A priced, enabled,
            // client-visible package with pause allowance on still hides the button.
            BuyButtonLayout.IsVisible = (!Model.ServicePackage.PauseAllowanceEnabled && Model.ServicePackage.Price != null && !Model.ServicePackage.Disabled && Model.ServicePackage.UserVisibility.Contains(Api.Models.Serialize.UserVisibility.Index.Client));
        }
    }
}
