/*
 * Shows one purchasable item (a service package, a top-up product or a bundle) and lets the member
 * buy it. SetupControls creates the image, labels and buy button, and SetupLayout places them in a
 * three-row grid. LoadPageAsync fetches a package by ModelId only when neither TopupModel nor
 * BundleModel was supplied. OnPageLoaded fills the labels from the first non-null model, in the
 * order Model, TopupModel, BundleModel. BuyServicePackage passes the chosen model to the resolved
 * PurchaseService and sets a callback that, after a successful order, pops navigation back to an
 * earlier list, booking or schedule page.
 */
using Xamarin.Forms;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Helpers;
using Member.Base.Api.Controllers.Services;
using App.Platform.Utils;
using App.Platform.Forms.Controls;
using App.Platform.Api;
using Member.Base.Api.Models;
using App.Platform.Commands;
using App.Platform;
using Member.Base.Services;
using Member.Base.Api.Models.Serialize.Bundle;
using System;
using App.Platform.Forms;
using App.Platform.Services.SettingsService;
using App.Platform.Extensions;
using Xamarin.Essentials;
using Member.Base.Views.BottomToolbars;
using Member.Base.Api.Models.ServicePackages.Show;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.Trainers;
using Member.Base.Api.Models.Serialize.ServicePackage;

namespace Member.Base.Pages.ServicePackage
{
    [Provides(typeof(ServicePackagePage))]
    public class ServicePackagePage : AsyncContentPageWithIntent<EmptyIntent>
    {

        #region Controls

        protected Image ServiceImage { get; set; }
        /// <summary>
        /// Package id that LoadPageAsync fetches when neither TopupModel nor BundleModel is set; it
        /// is ignored otherwise.
        /// </summary>
        public long ModelId { get; set; }
        public bool Subscribable { get; set; }
        /// <summary>
        /// Copied onto the PurchaseService at the start of every purchase, so it must be set before
        /// the buy button is pressed.
        /// </summary>
        public PaymentProvider MainPaymentProvider { get; set; }

        #region Content properties

        /// <summary>
        /// Of the three models, normally only one is set; OnPageLoaded checks Model first, and
        /// BuyServicePackage checks TopupModel first.
        /// </summary>
        public Member.Base.Api.Models.Serialize.ServicePackage.Show Model { get; set; }
        public Member.Base.Api.Models.Serialize.TopupProduct.Index TopupModel { get; set; }
        public Member.Base.Api.Models.Serialize.Bundle.Index BundleModel { get; set; }

        #endregion

        #region Title and descriptions

        public Label TitleLabel { get; set; }
        public Label DescriptionLabel { get; set; }

		public Label ExpirationLabel { get; set; }
        public StackLayout ExpirationLayout { get; set; }

		public Label PriceValueLabel { get; set; }
		public Label PriceTitleLabel { get; set; }

        public Button BuyButton { get; set; }
        public LoadingStackLayout BuyButtonLayout { get; set; }
		#endregion

		#endregion

		protected override void SetupControls()
        {
			base.SetupControls();
			this.ServiceImage = new Image
            {
                Aspect = Aspect.AspectFill
			}.WithStyleClass("PreviewImage");
			// Placeholder cover taken from the current club settings; OnPageLoaded replaces it
			// with the package logo when a package is shown. The null-conditional passes null when
			// there are no club settings.
			this.ServiceImage.SourceFromCache(Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.TrainerDefaultCoverWallUrl);

			this.TitleLabel = new Label()
				.WithStyleClass("TitleLabelStyle");

			this.ExpirationLabel = new Label()
				.WithStyleClass("ExpirationLabel");

			this.DescriptionLabel = new Label()
				.WithStyleClass("DescriptionLabelStyle");

			this.PriceTitleLabel = new Label();

			this.PriceValueLabel = new Label()
				.WithStyleClass("PriceValueLabel");

			this.ExpirationLayout = new StackLayout
			{
				Children = { this.ExpirationLabel }
			};

			this.PriceValueLabel
				.WithStyleClass("PriceValueLabel");

			this.DescriptionLabel
				.WithStyleClass("DescriptionLabelStyle");


            // The button defaults to the buy title; ShowPackage switches it to the subscribe title
            // for subscribable packages.
            this.BuyButton = new Button
            {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Text = Localization.ServicePackagePage.BuyButtonTitle,
                Command = new Command(async () => await BuyServicePackage())
            };

            // Its IsLoading flag is raised for the duration of a purchase by BuyServicePackage.
            this.BuyButtonLayout = new LoadingStackLayout
            {
                StyleClass = new[] { "ProgressiveBottomStackLayout" },
                Children =
                {
                    this.BuyButton
                }
            };
        }

        /// <summary>
        /// Picks the purchase call and the post-purchase navigation target from whichever model is
        /// set, and shows the loading state of the button layout while the purchase is awaited.
        /// </summary>
        protected async Task BuyServicePackage()
        {
            BuyButtonLayout.IsLoading = true;
            var context = Resolver.Resolve<PurchaseService>();
            // The PurchaseService instance is configured through properties, so the provider and
            // callback have to be assigned before the purchase call.
            context.MainPaymentProvider = MainPaymentProvider;

			if (TopupModel != null)
            {
                // After a successful top-up, only the package list page is a valid return target.
                context.SuccessCallback = order =>
                {
                    this.NavigationService.PopToAsync(page => page is BaseServicePackagesPage, true, true);
                };
                // Top-ups are always bought with a quantity of 1 from this page.
                await context.PurchaseTopupProduct(TopupModel, 1);
            }
            else { 
                context.SuccessCallback = order =>
                {
                    // A package or bundle may have been opened from a booking, trainer, occurrence
                    // or schedule page, so navigation returns to the nearest page of any of these
                    // types.
                    this.NavigationService.PopToAsync(page =>
                        page is BookTimeslotPage ||
                        page is BookingTrainerPage ||
                        page is OccurrencePage ||
                        page is ClubSchedulePage ||
                        page is BaseServicePackagesPage
                    , true, true);
                };

                // When neither Model nor BundleModel is set, nothing is purchased, but the loading
                // state is still cleared below.
                if (this.Model != null)
                {
                    await context.PurchaseServicePackageProduct(this.Model);
                }
                else if(this.BundleModel != null)
                {
                    await context.PurchaseBundleProduct(this.BundleModel);
                }
            }

            BuyButtonLayout.IsLoading = false;
        }

        protected override void SetupLayout()
        {
            // The first row is sized to a 16:9 image across the full screen width. The width is
            // converted from pixels to device-independent units by dividing by the density. For
            // example, 1080 px at density 3 gives 360, so the row height is 360 / 16 * 9 = 202.5.
            var size = DeviceDisplay.MainDisplayInfo;
            double dens = size.Width / size.Density;
            double height = dens / 16 * 9;

            var pageGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = height
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    }
                },
            }.WithStyleClass("PageLayout");

            var detailsStack = new StackLayout
            {
                StyleClass = new[] { "StackLayoutLabelsLayout" },
                Children =
                {
                    this.TitleLabel,
                    this.ExpirationLayout,
                    this.PriceTitleLabel,
                    this.PriceValueLabel,
                    new ContentView{ StyleClass = new[] { "Separator" }},
                    new ScrollView
                    {
                        Content = this.DescriptionLabel
                    }
                }
            };

            // Without a position, the image goes to column 0, row 0, which is the 16:9 row.
            pageGrid.Children.Add(this.ServiceImage);
            // Add(view, left, top) places the details in column 0, row 1; this star row takes the
            // remaining height, and the description scrolls inside it.
            pageGrid.Children.Add(detailsStack, 0, 1);

			// The buy button goes in the auto-sized last row, so it stays at the bottom of the
			// page.
			pageGrid.Children.Add(this.BuyButtonLayout, 0, 2);
            base.Content = pageGrid;
        }

        /// <summary>
        /// Fetches only packages; top-ups and bundles arrive already populated. Because of
        /// ConfigureAwait(false), the continuation only assigns Model, and the labels are filled
        /// later in OnPageLoaded.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
			if(this.TopupModel == null && this.BundleModel == null)
            { 
				var model = await new ServicePackagesController().ShowAsync(this.ModelId, default(Member.Base.Api.Models.QueryParams.OptionalDefaultParams)).ConfigureAwait(false);
				this.Model = model.ServicePackage;
			}
		}

        /// <summary>
        /// Set after the first appearance, so that reloading happens only when the page reappears.
        /// </summary>
        private bool _isInited;

        /// <summary>
        /// The first appearance is skipped. On each later appearance, such as a return from the
        /// purchase flow, the package data is fetched again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_isInited)
                await LoadPageAsync();

            _isInited = true;
        }

		protected override void OnPageLoaded()
        {
            // Hides the activity indicator supplied by the base page once content is ready.
            this.ActivityIndicator.IsVisible = false;

            if (this.Model != null)
            {
                ShowPackage();
                // Replaces the placeholder cover with the package logo, passing the club cover as
                // the fallback source.
                this.ServiceImage.SourceFromCache(this.Model.LogoUrl, Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.TrainerDefaultCoverWallUrl);

                if (!string.IsNullOrEmpty(this.Model.Video?.FileUrl))
                {
                    // The video view is added to the grid's cell 0,0, above the image, and only
                    // when Content is the grid built in SetupLayout.
                    if (this.Content is Grid grid)
                        grid.Children.Add(
                            new SmartVideoView
                            {
                                ThumbnailUrl = Model.ServicePackageImageUrl,
                                Url = Model.Video.FileUrl,
                            }, 0, 0);
                }
            }
            else if (this.TopupModel != null)
            {
                ShowTopup();
            }
            else if (this.BundleModel != null)
            {
                ShowBundle();
            }
        }

        void ShowPackage()
        {
			// Only a subscribable package changes the button text; top-ups and bundles keep the
			// buy title.
			if (this.Model.Subscribable)
            {
                this.BuyButton.Text = Localization.ServicePackagePage.SubscribeButtonTitle;
			}

			this.TitleLabel.Text = UIConfig.ToUpperIfConfigured(this.Model.Name);

			// A null description becomes an empty string before HTML entities are expanded.
			this.DescriptionLabel.Text = HtmlUtility.ExpandHtmlEntities(this.Model.Description ?? "");

            if (this.Model.Expirable)
            {
				this.ExpirationLayout.IsVisible = true;
                string periodSuffix = "";

                // The suffix depends on the period type, and any other type leaves it empty. For
                // example, ExpiresIn 3 with Month yields "<expiration title>: 3 <months suffix>".
                switch (this.Model.ExpiresPeriodType)
                {
                    case ExpiresPeriodTypeEnum.Month:
                        periodSuffix = Localization.ServicePackagePage.ExpirationMonthsSuffix;
                        break;
                    case ExpiresPeriodTypeEnum.Week:
                        periodSuffix = Localization.ServicePackagePage.ExpirationWeeksSuffix;
                        break;
                    case ExpiresPeriodTypeEnum.Day:
                        periodSuffix = Localization.ServicePackagePage.ExpirationDaysSuffix;
                        break;
                    default:
                        break;
                }

				this.ExpirationLabel.Text = $"{Localization.ServicePackagePage.ExpirationLabelTitle}: {this.Model.ExpiresIn} {periodSuffix}";
			}
            else
            {
                this.ExpirationLayout.IsVisible = false;
            }

            this.PriceTitleLabel.Text = Localization.ServicePackagePage.PriceLabelTitle;
			// A custom price overrides the list price; if both are null, the label text is null.
			this.PriceValueLabel.Text = (this.Model.CustomPrice ?? this.Model.Price)?.GetPrettyPrice();         
		}

        /// <summary>
        /// Top-ups have no description or expiry here, so the description label keeps its initial
        /// state and the expiration row is hidden.
        /// </summary>
        void ShowTopup()
        {
			this.TitleLabel.Text = UIConfig.ToUpperIfConfigured(this.TopupModel.Name);
			this.ExpirationLayout.IsVisible = false;
			this.PriceTitleLabel.Text = Localization.ServicePackagePage.PriceLabelTitle;
			this.PriceValueLabel.Text = this.TopupModel.Price.GetPrettyPrice();
		}

        /// <summary>
        /// Bundles show their description and use Cost rather than Price. The expiration row is
        /// always hidden for them.
        /// </summary>
        void ShowBundle()
        {
			this.TitleLabel.Text = UIConfig.ToUpperIfConfigured(this.BundleModel.Name);
			this.DescriptionLabel.Text = HtmlUtility.ExpandHtmlEntities(this.BundleModel.Description ?? "");

			this.ExpirationLayout.IsVisible = false;
			this.PriceTitleLabel.Text = Localization.ServicePackagePage.PriceLabelTitle;
			this.PriceValueLabel.Text = this.BundleModel.Cost.GetPrettyPrice();
		}
    }
}
