/*
 * Builds a home page that shows a club cover image above the next-session view and the bottom
 * buttons, and greets the signed-in user by first name. Control setup first loads the club's
 * default cover wall into the image, and once the page loads, the model's cover photo is loaded
 * instead. Any route into the club schedule, whether from the occurrence view or from a section
 * button, presets the schedule's default location from the settings' null location. When the next
 * occurrence finishes loading, PackageColor becomes that activity category's color, with the
 * theme's yellow resource as the fallback.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Extensions;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Ioc = App.Platform.Ioc;
using App.Platform.Services.AnalyticsService;
using App.Platform.Services.ResourceService;
using App.Platform.Services.SettingsService;
using Member.Base;
using Member.Base.Helpers;
using Member.Base.Pages.Auth;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.Settings;
using Member.Base.Views;
using Member.Frame.Extensions;
using Xamarin.Forms;

namespace Member.Frame.Pages.Home
{
    public class ProgressiveHomePage : Member.Base.Pages.Home.ProgressiveHomePage
    {
        /// <summary>
        /// The image is created with the page, so control setup, layout and page-load code all act
        /// on the same instance.
        /// </summary>
        private Image _previewImage = new Image();
        private Color _packageColor;

        public Color PackageColor
        {
            get => _packageColor;
            set => SetField(ref _packageColor, value);
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            var name = Ioc.Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser?.Name;

            if (!string.IsNullOrEmpty(name))
            {
                // For example, if GetFirstName returns Ana, the title is "HEY ANA", because the
                // whole formatted string is upper-cased.
                Title = $"HEY {name.GetFirstName()}".ToUpper();
            }

            // This is the club's default cover at half resolution, and missing club settings pass
            // a null URL.
            _previewImage.SourceFromCache(
                Ioc.Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.ClientDefaultCoverWallUrl,
                resolution: ImageResolution.Half);
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var layout = new Grid();

            layout.SetStyleClass("MainLayout");

            _previewImage.SetStyleClass("FrameCoverImage");

            OccurrenceView = Ioc.Resolver.Resolve<HomePageOccurrenceView>();
            OccurrenceView.StyleClass = new[] { "HomePageOccurrenceView" };
            OccurrenceView.SetupView(this, "Your next session");
            // Opens the club schedule as the detail page with its default location built from the
            // null location id, which may itself be null.
            OccurrenceView.ClickHereToMakeBookingAction = () =>
            {
                NavigationService.SetDetailPage<ClubSchedulePage>(page =>
                {
                    page.DefaultLocation =
                        RequestHelper.NullOrArray(
                            Ioc.Resolver.Resolve<IRuntimeSettingsService>().Locations?.NullLocation?.Id);
                });
            };

            layout.Children.Add(_previewImage);

            // Grid rows: the cover image in row 0 by default, the next-session view in row 1 and
            // BottomLayout in row 2, all in column 0.
            layout.Children.Add(OccurrenceView, 0, 1);

            layout.Children.Add(BottomLayout, 0, 2);

            Content = layout;

            // This runs after Content is assigned, so BottomLayout is already in the grid.
            SetupBottomButtons();
        }


        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            if (Model?.CoverPhoto != null)
            {
                // A local Path takes precedence over the remote Url, and the club cover wall URL
                // is passed as the second source.
                var photo = Model?.CoverPhoto?.Path ?? Model?.CoverPhoto?.Url;

                _previewImage.SourceFromCache(
                    photo,
                    Ioc.Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings
                        ?.ClientDefaultCoverWallUrl,
                    resolution: ImageResolution.Half);
            }
        }

        protected override async Task GetCommandForSection(Brasalia.Core.Api.Models.Serialize.MobileApplicationButton.Index buttonSettings, Action<App.Platform.Forms.Pages.ContentPage> callback)
        {
            // The base chooses the page for the button, and this lambda only presets the location
            // when that page is a club schedule.
            await base.GetCommandForSection(buttonSettings, page =>
            {
                if (page is ClubSchedulePage clubSchedule)
                {
                    clubSchedule.DefaultLocation = RequestHelper.NullOrArray(
                        Ioc.Resolver.Resolve<IRuntimeSettingsService>().Locations?.NullLocation?.Id);
                }
            });

        }

        public override void NextOccurenceLoadingFinished()
        {
            base.NextOccurenceLoadingFinished();

            var resourceService = Ioc.Resolver.Resolve<IResourceDictionaryService>();

            var yellowColor =
                resourceService.GetGlobalResource<Color>("FrameYellowColor");

            // If there is no view or no next occurrence, yellow is used directly; otherwise it is
            // the default handed to the category color lookup.
            if (OccurrenceView?.NextOccurrence != null)
            {
                PackageColor = OccurrenceHelper.GetActivityCategoryColor(
                    OccurrenceView.NextOccurrence.ActivityCategoryId, yellowColor);
            }
            else
            {
                PackageColor = yellowColor;
            }
        }
    }
}
