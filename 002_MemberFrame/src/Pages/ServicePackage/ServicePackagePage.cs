/*
 * Builds the service package detail page as one vertical stack: a cover image, an underlined
 * title, an expiration and price row, a scrollable description and the buy button. The labels,
 * image property and button layout belong to the base page, and this override only styles them,
 * arranges them and assigns the result as the page content.
 */
using Member.Base.Pages.ServicePackage;
using Xamarin.Forms;
using App.Platform.Forms.Helpers;
using System.Collections.Generic;
using App.Platform.Forms.Effects;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Extensions;

namespace Member.Frame.Pages.ServicePackage
{
    /// <summary>
    /// The Provides attribute names the base page type that this class is offered as.
    /// </summary>
    [Provides(typeof(Base.Pages.ServicePackage.ServicePackagePage))]
    public class ServicePackagePage : Base.Pages.ServicePackage.ServicePackagePage
    {
        protected override bool UseSafeAreaOnPage { 
            get => true;
        }
     
        protected override void SetupLayout()
        {
            var innerLayout = new StackLayout();
            innerLayout.SetStyleClass("MainLayout");

            ServiceImage = new Image()
            {
                Aspect = Aspect.AspectFill
            };
            ServiceImage.SetStyleClass("PreviewImage");
            // If CurrentClubSettings is null, the null-conditional access passes null to
            // SourceFromCache rather than throwing here.
            ServiceImage.SourceFromCache(Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.TrainerDefaultCoverWallUrl);
            innerLayout.Children.Add(ServiceImage);

            TitleLabel.SetStyleClass("PackageTitleLabel");
            // The title label and a BoxView styled as an underline sit in their own stack, so the
            // underline lines up under the title.
            var titleLayout = new StackLayout()
            {
                StyleClass = new List<string>() { "UnderlineTitleLayout" },
                Children =
                {
                    TitleLabel,
                    new BoxView()
                    {
                        StyleClass = new List<string>() { "UnderlineTitleView" }
                    }
                }
            };
            innerLayout.Children.Add(titleLayout);

            ExpirationLabel.SetStyleClass("PriceTextLabel");
            PriceValueLabel.SetStyleClass("PriceValueLabel");

            var infoLayout = new StackLayout()
            {
                Children =
                {
                    ExpirationLabel,
                    PriceValueLabel
                }
            };

            infoLayout.SetStyleClass("PriceInfoLayout");
            innerLayout.Children.Add(infoLayout);

            DescriptionLabel.SetStyleClass("PackageDescriptionLabel");
            // The description is the only scrolling element, so long text scrolls inside its own
            // area and the buy button stays in the stack below it.
            innerLayout.Children.Add(new ScrollView() { StyleClass = new List<string>() { "DescriptionScrollView" }, Content = DescriptionLabel });
            // Gives the buy button area a black outline, 2 wide with radius 25.
            BuyButtonLayout.Effects.Add(new BorderEffect()
            {
                BorderColor = Color.Black,
                BorderRadius = 25,
                BorderWidth = 2
            });

            innerLayout.Children.Add(BuyButtonLayout);

            Content = innerLayout;
        }
    }
}
