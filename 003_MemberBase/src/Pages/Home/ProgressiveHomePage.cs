/*
 * Builds a member home page with cover and profile image pickers bound to a profile `Model`, a
 * welcome greeting, a next-session view, a ban or strike notice, and a bottom bar of up to two
 * navigation buttons. `SetupControls` creates the controls, and `SetupLayout` places them in a
 * four-row grid and creates the ban layout that `UpdateBanInfo` later shows or hides.
 * `LoadPageAsync` fetches the profile, stores it in the session and refreshes the ban notice.
 * `OnPageLoaded` binds the pickers to `Model` and rebuilds the bottom buttons from app settings.
 * Changing either image calls `Save`, which sends `Model` to the profile update endpoint and
 * rebinds the pickers to the returned user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Platform;
using App.Platform.Api.Controllers.Users;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Stopwatch;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Fields;
using Brasalia.Core.Api.Models.MobileApplications.Settings;
using Brasalia.Core.Api.Models.Profile.Show;
using Brasalia.Core.Api.Models.Profile.Update;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationButton;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationSection;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base.Pages.Announcement;
using Member.Base.Pages.Services;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.Scan;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Trainers;
using Member.Base.Pages.Workouts;
using Member.Base.Views;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;
using SectionButton = Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Button;
using Index = Brasalia.Core.Api.Models.Serialize.MobileApplicationButton.Index;
using ContentPage = App.Platform.Forms.Pages.ContentPage;

namespace Member.Base.Pages.Home
{
    public class ProgressiveHomePage : HomePage
    {
        /// <summary>
        /// When true, the greeting keeps only the first space-separated word of the user's name;
        /// being static, it applies to every page built afterwards.
        /// </summary>
        public static bool IsWelcomeNameOnly { get; set; }

        /// <summary>
        /// Read only in `SetupControls` when it sets `CoverImage.IsEnabled`, so changing it does
        /// not affect pages that are already built.
        /// </summary>
        public static bool IsCoverPhotoEditable { get; set; } = true;

        public PickImageControl CoverImage { get; set; }

        public PickImageControl ProfileImage { get; set; }

        public StackLayout BanInfoLayout { get; set; }

        public Label WelcomeLabel { get; set; }

        public Label BanInfoTitleLabel { get; set; }

        public Label BanInfoMessageLabel { get; set; }

        public Button LeftButton { get; set; }

        public Button RightButton { get; set; }

        public ContentView BottomSeparator { get; set; }

        public Grid BottomLayout { get; set; }

        /// <summary>
        /// Profile shown and edited here; `LoadPageAsync` and `Save` replace it, and it is handed
        /// to both image pickers as their binding context.
        /// </summary>
        public Form Model { get; set; }

        public virtual void NextOccurenceLoadingFinished()
        {
        }

        protected override void SetupControls()
        {
            base.SetupControls();
            // The placeholder is the club's default cover URL, or null when there are no club
            // settings; each image change triggers `Save`.
            CoverImage = new PickImageControl
            {
                Placeholder = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.ClientDefaultCoverWallUrl,
                ImageChanged = () => Save(),
                IsEnabled = IsCoverPhotoEditable
            };
            // The binding path is resolved against the picker's `BindingContext`, which is only
            // set in `OnPageLoaded` and `Save`, so nothing shows until then.
            CoverImage.SetBinding(PickImageControl.AttachmentProperty, nameof(Model.CoverPhoto));
            CoverImage.SetStyleClass("CoverPickImageControl");

            ProfileImage = new PickImageControl
            {
                AutomationId= "ProfileImageId",
                Placeholder = "member_profile_image_placeholder",
                ImageChanged = () => Save()
            };
            ProfileImage.SetBinding(PickImageControl.AttachmentProperty, nameof(Model.Image));
            ProfileImage.SetStyleClass("ProfilePickImageControl");

            LeftButton = new Button
            {
                Text = Localization.HomePage.BookClass,
                StyleClass = new[] {"ProgressiveBottomLayoutButton"},
                Command = new AsyncCommand(() => NavigationService.NavigateToAsync<ClubSchedulePage>(animated: true))
            };

            RightButton = new Button
            {
                Text = Localization.HomePage.BookPT,
                StyleClass = new[] {"ProgressiveBottomLayoutButton"},
                Command = new AsyncCommand(() => NavigationService.NavigateToAsync<TrainersPage>(animated: true))
            };

            BottomSeparator = new ContentView
            {
                StyleClass = new[] {"ProgressiveBottomLayoutContentView"}
            };

            // The greeting is built once here, so later changes to the session user are not
            // reflected. With `IsWelcomeNameOnly` set, a name "A B C" becomes "A"; the whitespace
            // check guarantees `Split` yields at least one entry for index 0.
            var welcome = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser?.Name;
            var greating = Localization.HomePage.Welcome;

            if(IsWelcomeNameOnly && !string.IsNullOrWhiteSpace(welcome))
                welcome = welcome.Split(new []{' '},StringSplitOptions.RemoveEmptyEntries)[0];

            greating = greating.ToUpperIfConfigured();
            welcome = welcome.ToUpperIfConfigured();

            WelcomeLabel = new Label
            {
                StyleClass = new[] {"LabelWelcome"},
                Text = $"{greating}\n{welcome}"
            };

            // The occurrence view comes from the container and receives this page plus the section
            // title.
            OccurrenceView = Resolver.Resolve<HomePageOccurrenceView>();
            OccurrenceView.StyleClass = new[] { nameof(HomePageOccurrenceView) };
            OccurrenceView.SetupView(this, Localization.HomePage.YourNextSession);

            BanInfoTitleLabel = new Label
            {
                StyleClass = new[] {"BanLayoutLabel", "BanLayoutLabelBanTitleLabel"}
            };
            BanInfoMessageLabel = new Label
            {
                StyleClass = new[] {"BanLayoutLabel", "BanLayoutLabelBanMessageLabel"},
                Text = Localization.HomePage.BanWarningMessage
            };

            BottomLayout = new Grid();
            BottomLayout.SetStyleClass($"ProgressiveBottomLayout{nameof(Grid)}");
            // Starts with the two-button layout; `SetupBottomButtons` may later collapse or
            // restore it.
            PlaceBothBottomButtons();
        }

        /// <summary>
        /// The two star columns split the spare width equally while the auto column fits the
        /// separator between them; the column definitions are reassigned so this also undoes the
        /// single-column layout.
        /// </summary>
        private void PlaceBothBottomButtons()
        {
            BottomLayout.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            };
            BottomLayout.Children.Add(LeftButton, 0, 0);
            BottomLayout.Children.Add(BottomSeparator, 1, 0);
            BottomLayout.Children.Add(RightButton, 2, 0);
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            // Comparing with `true` treats missing club settings as access control disabled, so no
            // scan icon is added.
            if (Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.AccessControlEnabled == true)
            {
                var scanImage = new TintImage();
                scanImage.SetStyleClass("ToolbarLayoutScanElement");
                scanImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new AsyncCommand(() => NavigationService.NavigateToAsync<GenerateQRCodePage>(animated: true)) });
                ToolbarElements.Add(scanImage);
            }
        }

        /// <summary>
        /// Creates `BanInfoLayout` hidden; `UpdateBanInfo` dereferences it, so this must run before
        /// any ban update.
        /// </summary>
        protected virtual View SetupBanLayout()
        {
            BanInfoLayout = new StackLayout { StyleClass = new[] { "BanLayout" }, IsVisible = false };
            BanInfoLayout.Children.Add(BanInfoTitleLabel);
            BanInfoLayout.Children.Add(BanInfoMessageLabel);
            return BanInfoLayout;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var relativeLayout = new StackLayout { StyleClass = new[] { $"RelativeLayoutStackLayout" } };
            relativeLayout.Children.Add(new ScrollView
            {
                Content = new StackLayout
                {
                    StyleClass = new[] { $"RelativeLayoutStackLayoutStackLayout" },
                    Children =
                    {
                        new ContentView {StyleClass = new[] {"Separator"}, StyleId = "Separator"},
                        OccurrenceView,
                        new ContentView {StyleClass = new[] {"Separator"}, StyleId = "Separator"},
                        SetupBanLayout()
                    }
                }
            });

            relativeLayout.Children.Add(BottomLayout);

            // `CoverImage` takes the default cell, row 0; the other children go in rows 1 to 3 of
            // column 0.
            Content = new Grid
            {
                StyleClass = new[] {"PageLayout"},
                Children =
                {
                    CoverImage,
                    {ProfileImage, 0, 1},
                    {WelcomeLabel, 0, 2},
                    {relativeLayout, 0, 3}
                }
            };

            // Runs again in `OnPageLoaded`, after app settings may have been loaded.
            SetupBottomButtons();
        }

        /// <summary>
        /// Nothing awaits this method: the `ImageChanged` lambdas return before the update request
        /// completes.
        /// </summary>
        protected async void Save()
        {
            var request = new Request
            {
                User = Model
            };

            var response = await new ProfileController().UpdateAsync(request);

            // When the server returns no user or `Model` is null, the page keeps its current
            // state.
            if (response.User == null || Model == null)
                return;

            // An image cleared on `Model` stays cleared in the new `Model` even if the response
            // still carries one.
            if (Model.CoverPhoto == null)
                response.User.CoverPhoto = null;
            if (Model.Image == null)
                response.User.Image = null;

            Model = response.User;

            // `Model` is a plain property, so the pickers only see the new object when their
            // binding context is set again.
            ProfileImage.BindingContext = Model;
            CoverImage.BindingContext = Model;
        }

        protected override async Task LoadPageAsync()
        {
            try
            {
                // Shows the notice from the cached session profile before the request, then
                // refreshes it from the server; `UpdateBanInfo` ignores a null profile.
                UpdateBanInfo(Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile);
                var response = await new ProfileController().ShowAsync();
                if (response.IsSuccessStatusCode)
                {
                    Model = response.User;
                    // The fresh profile replaces the session copy so other readers of the session
                    // see the same data.
                    Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile = Model;
                    UpdateBanInfo(Model);
                    
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; `Model` and the session keep their previous
                // values.
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
            }
        }

        protected override void OnPageLoaded()
        {
            ProfileImage.BindingContext = Model;
            CoverImage.BindingContext = Model;
            SetupBottomButtons();
        }

        /// <summary>
        /// Maps a configured button to a page, passing `callback` to the navigation call. An `Area`
        /// button whose sub-section is not listed navigates nowhere, and any other section not
        /// listed falls back to `ServicesPage`.
        /// </summary>
        protected virtual async Task GetCommandForSection(Index buttonSettings, Action<ContentPage> callback)
        {
            switch (buttonSettings.Section)
            {
                case Section.Services:
                    await NavigationService.NavigateToAsync<ServicesPage>(callback, animated: true);
                    break;
                case Section.Memberships:
                    await NavigationService.NavigateToAsync<ServicePackagesPage>(callback, animated: true);
                    break;
                case Section.Schedule:
                    await NavigationService.NavigateToAsync<ClubSchedulePage>(callback, animated: true);
                    break;
                case Section.Trainers:
                    await NavigationService.NavigateToAsync<TrainersPage>(callback, animated: true);
                    break;
                case Section.Area:
                    switch (buttonSettings.AreaSection)
                    {
                        case AreaSection.Stopwatch:
                            await NavigationService.NavigateToAsync<StopwatchPage>(callback, animated: true);
                            break;
                        case AreaSection.Workout:
                            await NavigationService.NavigateToAsync<Lookup, WorkoutCategoriesPage>(callback, null, animated: true);
                            break;
                        case AreaSection.Announcement:
                            await NavigationService.NavigateToAsync<Lookup, AnnouncementCategoriesPage>(callback, null, animated: true);
                            break;
                    }
                    break;
                default:
                    await NavigationService.NavigateToAsync<ServicesPage>(callback, animated: true);
                    break;
            }
        }

        /// <summary>
        /// A missing setting or blank title hides the button. Otherwise its text and command
        /// replace the ones set in `SetupControls`.
        /// </summary>
        protected void SetBottomButtonSettings(Button button, Index buttonSettings)
        {
            if (buttonSettings == null || string.IsNullOrWhiteSpace(buttonSettings.Title))
            {
                button.IsVisible = false;
                return;
            }

            button.IsVisible = true;
            button.Text = buttonSettings.Title;
            // The callback given to navigation sets the current service category to this button's
            // category.
            button.Command = new AsyncCommand(() => GetCommandForSection(buttonSettings, page => { Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = buttonSettings.ServiceCategory; }));
        }

        /// <summary>
        /// Three states apply. A booking ban shows the ban text plus its end in club time,
        /// formatted as hour:minute, day, full month name and year, and hides the message. A
        /// positive strike count shows the warning with the count and the message. Any other
        /// profile hides the whole layout. A ban with no end time leaves an empty second line.
        /// </summary>
        private void UpdateBanInfo(Form profile)
        {
            if (profile == null)
                return;

            if (profile.IsBookingBanned)
            {
                var banEnd = string.Empty;

                if (profile.StrikeOutTill != null)
                {
                    banEnd = profile.StrikeOutTill.Value.ToClubTime().ToString("HH:mm on dd MMMM yyyy", Localization.Culture);
                }

                BanInfoTitleLabel.Text = $"{Localization.HomePage.BanTextPattern}\n{banEnd}".ToUpper();
                BanInfoMessageLabel.IsVisible = false;
                BanInfoLayout.IsVisible = true;
            }
            else if (profile.StrikeCount > 0)
            {
                // `StrikeCount` is nullable, and a null compares as not greater than zero, so
                // `.Value` is only read when a count above zero exists.
                BanInfoTitleLabel.Text = string.Format(Localization.HomePage.BanWarningTitlePattern, profile.StrikeCount.Value);
                BanInfoMessageLabel.IsVisible = true;
                BanInfoLayout.IsVisible = true;
            }
            else
            {
                BanInfoLayout.IsVisible = false;
            }
        }

        protected void SetupBottomButtons()
        {
            // For each slot, the setting with the lowest `Position` is used; a slot is null when
            // `Buttons` is null or has no entry for it.
            var appSettings = Resolver.Resolve<IRuntimeSettingsService>().AppSettings;

            var button1 = appSettings.Buttons?.OrderBy(x => x.Position).FirstOrDefault(x => x.Button == SectionButton.Button1);
            var button2 = appSettings.Buttons?.OrderBy(x => x.Position).FirstOrDefault(x => x.Button == SectionButton.Button2);

            // If both slots describe the same button, by name, title, section and category id, the
            // second is dropped so the action is not shown twice. When both are null they also
            // compare equal, and dropping the second changes nothing.
            if (button1?.Name == button2?.Name &&
                button1?.Title == button2?.Title &&
                button1?.Section == button2?.Section && 
                button1?.ServiceCategory?.Id == button2?.ServiceCategory?.Id)
            {
                button2 = null;
            }

            SetBottomButtonSettings(LeftButton, button1);
            SetBottomButtonSettings(RightButton, button2);

            // `&&` binds tighter than `||`, so the bar is hidden when the tab bar is enabled or
            // when both buttons are hidden.
            if (GlobalConfig.EnableTabsBar || !LeftButton.IsVisible && !RightButton.IsVisible)
            {
               BottomLayout.IsVisible = false;
               return;
            }
            BottomLayout.IsVisible = true;

            // XOR is true when exactly one button is visible. For example, with a titled Button1
            // and a blank Button2, only `LeftButton` remains, placed in a single star column
            // spanning the full width.
            if (LeftButton.IsVisible ^ RightButton.IsVisible)
            {
                BottomSeparator.IsVisible = false;

                var button = LeftButton.IsVisible ? LeftButton : RightButton;
                BottomLayout.Children.Clear();
                BottomLayout.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                };
                BottomLayout.Children.Add(button, 0, 0);
            }
            else
            {
                // Both buttons are visible, so the grid from SetupControls, with the separator
                // between them, is put back in case an earlier pass left a single button.
                BottomSeparator.IsVisible = true;
                BottomLayout.Children.Clear();
                PlaceBothBottomButtons();
            }
        }
    }
}
