/*
 * Lays out the booking trainer page as a grid of cover image, profile image, a scrolling info
 * section and a bottom bar that holds only the upper-cased book button. Subclasses can hide that
 * bar by overriding IsBookButtonEnabled. Once the page has loaded, the trainer's name is
 * upper-cased when configured and given the bold style.
 */
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.ServicePackages.Index;
using Member.Base.Pages.Feedback;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Services;
using Xamarin.Forms;

namespace Member.Base.Pages.Trainers
{
    [Provides(typeof(BookingTrainerPage))]
    public class ProgressiveBookingTrainerPage : BookingTrainerPage
    {
        #region Fields, Properties, Indexers

        protected virtual bool IsBookButtonEnabled => true;

        #endregion

        #region Methods

        protected override void SetupLayout()
        {
            BookButton.Text = Localization.TrainerPage.BookButton.ToUpper();

            var pageLayout = new Grid();
            pageLayout.SetStyleClass("PageLayout");

            var infoSection = GetInfoSection();
            // Index 1 places the separator right after the first child of the info section.
            infoSection.Children.Insert(1, new ContentView { StyleClass = new[] { "Separator" } });

            // Blank lines around the section titles space them from the surrounding text.
            BiographyTitleLabel.Text = $"\n{BiographyTitleLabel.Text}\n";
            QualificationsTitleLabel.Text = $"\n{QualificationsTitleLabel.Text}\n";

            pageLayout.Children.Add(CoverImage);
            pageLayout.Children.Add(ProfileImage, 0, 1);
            pageLayout.Children.Add(new ScrollView { Content = infoSection }, 0, 2);
            pageLayout.Children.Add(ButtonsLayout = new LoadingStackLayout { StyleClass = new[] {"ProgressiveBottomStackLayout"},
                Children = { BookButton } }, 0, 3);

            // The bar is still built and placed in row 3; it is only hidden.
            if (!IsBookButtonEnabled)
            {
                ButtonsLayout.IsVisible = false;
            }

            Content = pageLayout;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Reads NameLabel.Text after base.OnPageLoaded, so it transforms whatever text the
            // base left there.
            NameLabel.Text = NameLabel.Text.ToUpperIfConfigured();
            NameLabel.StyleClass = new[] { "RelativeLayoutLabelName", "ProgressiveBold" };
        }


        #endregion
    }

}
