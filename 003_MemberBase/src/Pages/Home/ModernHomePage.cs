/*
 * Shows a member's home page: a 16:9 cover photo with the profile picture centred on its bottom
 * edge, two round action buttons, a welcome text, a booking-ban or strike notice, the occurrence
 * view and social links. SetupControls creates the controls and SetupLayout arranges them, so the
 * layout depends on those fields already existing. LoadPageAsync fetches the profile, retrying
 * once, and stores it in both Model and the session; it also fills the ban notice and captures
 * ApplicationSettings. OnPageLoaded reads ApplicationSettings, so it needs the load to have
 * finished first. Picking a new cover or profile image calls Save, which sends Model to the server
 * and adopts the returned user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Platform.Api.Controllers.Users;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages.Social;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Profile.Update;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationButton;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Services;
using Member.Base.Pages.Trainers;
using Member.Base.Views;
using Xamarin.Forms;
using MobileApplicationSection = Brasalia.Core.Api.Models.Serialize.MobileApplicationSection;

namespace Member.Base.Pages.Home
{
    public class ModernHomePage : HomePage
    {        
        public PickImageControl CoverImage { get; set; }        
        public PickImageControl ProfileImage { get; set; }
        public StackLayout ProfileImageBorder { get; set; }
        public StackLayout BanInfoLayout { get; set; }
        public RobLabeledRoundButton LeftRoundButton { get; set; }
        public RobLabeledRoundButton RightRoundButton { get; set; }        
        public Label WelcomeLabel { get; set; }
        public Label BanInfoTitleLabel { get; set; }
        public Label BanInfoMessageLabel { get; set; }
        public Image FacebookButton { get; set; }
        public Image InstagramButton { get; set; }
        public Image TwitterButton { get; set; }
        /// <summary>
        /// Profile being shown and edited. The two image controls bind to its CoverPhoto and Image
        /// through their BindingContext, and the object is replaced after each successful load or
        /// save.
        /// </summary>
        public Form Model { get; set; }
        /// <summary>
        /// Only set in LoadPageAsync; OnPageLoaded dereferences it without a null check.
        /// </summary>
        public Brasalia.Core.Api.Models.MobileApplications.Settings.Response ApplicationSettings { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            
            // ImageChanged is wired to Save, so picking or changing the cover uploads the whole
            // profile at once.
            CoverImage = new PickImageControl
            {
                Placeholder = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.ClientDefaultCoverWallUrl,
                ImageChanged = Save,
            };
            // nameof only yields the path "CoverPhoto" and never evaluates Model, so this works
            // while Model is still null; the path resolves once BindingContext is set to the
            // profile.
            CoverImage.SetBinding(PickImageControl.AttachmentProperty, nameof(Model.CoverPhoto));
            
            ProfileImage = new PickImageControl()
            {
                Placeholder = "member_profile_image_placeholder",
                ImageChanged = Save,
            };
            ProfileImage.SetStyleClass("ProfilePickImageControl");
            ProfileImage.SetBinding(PickImageControl.AttachmentProperty, nameof(Model.Image));

            ProfileImageBorder = new StackLayout();

            // These are only default commands; OnPageLoaded overwrites label texts and command
            // when app settings define the matching home page button.
            LeftRoundButton = new RobLabeledRoundButton(Localization.HomePage.BookClassCode, Localization.HomePage.BookClass)
            {
                Command = new AsyncCommand(async () =>
                {
                    await NavigationService.NavigateToAsync<ClubSchedulePage>(true);
                })
            };
            RightRoundButton = new RobLabeledRoundButton(Localization.HomePage.BookPTCode, Localization.HomePage.BookPT)
            {
                Command = new AsyncCommand(async () =>
                {
                    await NavigationService.NavigateToAsync<TrainersPage>(true);                    
                }),
            };

            // Built once from the session user's name at setup and not refreshed when the profile
            // is reloaded.
            WelcomeLabel = new Label
            {
                Text = Localization.HomePage.Welcome + "\n" + Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser.Name,
            };

            // The view comes from the container and receives this page through SetupView before
            // being placed in the scroll content.
            OccurrenceView = Resolver.Resolve<HomePageOccurrenceView>();
            OccurrenceView.SetupView(this);


            // Each social icon is visible only when its club URL is non-blank; this is decided
            // once here, not on reload.
            var clubSettings = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings;

            FacebookButton = new Image
            {
                Source = "facebook_home_button",
                IsVisible = !string.IsNullOrWhiteSpace(clubSettings.FacebookUrl),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new AsyncCommand(async () =>
                        {
                            await NavigationService.NavigateToAsync<FacebookPage>(true);
                        }),
                    },
                },
            };

            InstagramButton = new Image
            {
                Source = "instagram_home_button",
                IsVisible = !string.IsNullOrWhiteSpace(clubSettings.InstagramUrl),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new AsyncCommand(async () =>
                        {
                            await NavigationService.NavigateToAsync<InstagramPage>(true);
                        }),
                    },
                },
            };

            TwitterButton = new Image
            {
                Source = "twitter_home_button",
                IsVisible = !string.IsNullOrWhiteSpace(clubSettings.TwitterUrl),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new AsyncCommand(async () =>
                        {
                            await NavigationService.NavigateToAsync<TwitterPage>(true);
                        }),
                    },
                },
            };
            
            // The title stays empty until LoadPageAsync fills it with either a ban end time or a
            // strike count.
            BanInfoTitleLabel = new Label();
            BanInfoMessageLabel = new Label
            {
                Text = Localization.HomePage.BanWarningMessage,
            };
        }

        /// <summary>
        /// Wraps the three icons in an inner stack inside an outer one styled with the "Social"
        /// class; hidden icons still occupy their slot in the children list.
        /// </summary>
        protected virtual StackLayout SetupSocialLayout()
        {
            var layout = new StackLayout();
            layout.StyleClass = new[]
            {
                "Social"
            };
            
            layout.Children.Add(new StackLayout()
            {
                Children =
                {
                    FacebookButton,
                    InstagramButton,
                    TwitterButton,
                }
            });
            return layout;
        }

        protected virtual View SetupBanLayout()
        {
            // Kept in BanInfoLayout so LoadPageAsync can reveal it; it starts hidden, so members
            // with no ban and no strikes never see it.
            var ban = BanInfoLayout = new StackLayout()
            {
                IsVisible = false,
                Children =
                {
                    BanInfoTitleLabel,
                    BanInfoMessageLabel,
                },
            };
            return ban;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();
                        
            // Round buttons sit in a fixed row above a scroll view that takes the remaining height
            // and holds the welcome text, ban notice, occurrences and social icons.
            var buttonsStack = new StackLayout()
            {
                Children =
                {
                    new StackLayout
                    {
                        Children =
                        {
                            LeftRoundButton,
                            RightRoundButton,
                        },
                    },
                    new ScrollView()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = new StackLayout()
                        {
                            Spacing = 0,
                            Children =
                            {
                                WelcomeLabel,
                                SetupBanLayout(),
                                OccurrenceView,
                                SetupSocialLayout(),
                            },
                        }
                    },
                },
            };

            // Worked example on a phone 360 wide: the image size is 360 / 3 = 120 and the cover
            // height is 360 / 16 * 9 = 202.5. The image is then placed at x = 120, y = 142.5, so
            // its centre lies on the cover's bottom edge. Its border sits at x = 116, y = 138.5
            // with size 128. On a tablet 800 wide the size is 800 / 5 = 160, and the buttons start
            // at 450 + 25 = 475.
            var borderWidth = 4;
            var stackMargin = Device.Idiom == TargetIdiom.Tablet ? 25 : 0;
            var delimiter = Device.Idiom == TargetIdiom.Tablet ? 5 : 3;
            Func<RelativeLayout, double> profileImageSizeGetter = p => p.Width / delimiter;

            // Children are added in drawing order, so the border and then the profile image render
            // above the cover and buttons stack they overlap.
            Content = new RelativeLayout
            {
                Children =
                {
                    {
                        CoverImage,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            // Height keeps a 16:9 ratio to the width; the same expression recurs
                            // below to find the cover's bottom edge.
                            return parent.Width / 16d * 9;
                        })
                    },
                    {
                        buttonsStack,
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width / 16d * 9 + stackMargin;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            // Fills whatever height is left below the cover and the tablet margin.
                            return parent.Height - parent.Width / 16d * 9 - stackMargin;
                        })
                    },
                    {
                        ProfileImageBorder,
                        Constraint.RelativeToParent(parent =>
                        {
                            // Shifted left and up by borderWidth and grown by twice that width, so
                            // the border frame extends 4 units beyond the image on every side.
                            return (parent.Width - profileImageSizeGetter(parent)) / 2 - borderWidth;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width / 16d * 9 - profileImageSizeGetter(parent) / 2 - borderWidth;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return profileImageSizeGetter(parent) + (2 * borderWidth);
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return profileImageSizeGetter(parent) + (2 * borderWidth);
                        })
                    },
                    {
                        ProfileImage,
                        Constraint.RelativeToParent(parent =>
                        {
                            return (parent.Width - profileImageSizeGetter(parent)) / 2;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width / 16d * 9 - profileImageSizeGetter(parent) / 2;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return profileImageSizeGetter(parent);
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return profileImageSizeGetter(parent);
                        })
                    },
                }
            };
        }

        /// <summary>
        /// Triggered by either image control; sends the current Model as the update request. When
        /// the response or its user is null, Model and the bindings stay as they were.
        /// </summary>
        protected async void Save()
        {
            var form = new Brasalia.Core.Api.Models.Profile.Update.Request()
            {
                User = Model,
            };

            var response = await new ProfileController()
                .UpdateAsync(form);
            
            if (response?.User == null)
                return;
            
            // When the local model has no cover or profile image, the returned user is forced to
            // match, so a cleared image stays cleared whatever the response carries.
            if (Model.CoverPhoto == null)
                response.User.CoverPhoto = null;
            
            if (Model.Image == null)
                response.User.Image = null;
            
            // Session and page now share the same returned user object.
            Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile = Model = response.User;
    
            // Reassigning the contexts makes both image bindings read from the new Model instead
            // of the replaced one.
            ProfileImage.BindingContext = Model;                       
            CoverImage.BindingContext = Model;
        }

        /// <summary>
        /// Makes at most two ShowAsync calls. A null response and a response without a user are
        /// treated the same way.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            var response = await new ProfileController().ShowAsync();
            var user = response?.User;
            if (user == null)
            {
                // Try more
                var response2 = await new ProfileController().ShowAsync();
                user = response2?.User;
            }
            
            if (user == null)
            {
                // On failure, Model, the session profile and ApplicationSettings keep their
                // previous values and the ban notice is left untouched.
                this.OnPageFailed();
                return;
            }
            
            Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile = Model = user;

            ApplicationSettings = Resolver.Resolve<IRuntimeSettingsService>().AppSettings;

            if (Model.IsBookingBanned)
            {
                // An active ban takes priority over strikes. The title joins the pattern, a line
                // break and the end time converted to club time, formatted with the localization
                // culture and uppercased. A missing end time falls back to its type's default
                // value, and the generic warning message is hidden.
                BanInfoTitleLabel.Text = (Localization.HomePage.BanTextPattern + "\n" + Model.StrikeOutTill.GetValueOrDefault().ToClubTime().ToString("HH:mm on dd MMMM yyyy", Localization.Culture)).ToUpper();
                BanInfoMessageLabel.IsVisible = false;
                BanInfoLayout.IsVisible = true;
            }
            else if (Model.StrikeCount.GetValueOrDefault() > 0)
            {
                // Any positive strike count shows the warning title with the count, for example 2
                // fills the pattern's placeholder with "2", together with the generic warning
                // message.
                BanInfoTitleLabel.Text = string.Format(Localization.HomePage.BanWarningTitlePattern, Model.StrikeCount.Value);
                BanInfoMessageLabel.IsVisible = true;
                BanInfoLayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Binds both images to the loaded profile and reconfigures the round buttons from the
        /// first settings entries tagged HOME_PAGE_BUTTON_1 and HOME_PAGE_BUTTON_2.
        /// </summary>
        protected override void OnPageLoaded()
        {
            ProfileImage.BindingContext = Model;            
            CoverImage.BindingContext = Model;

            // FirstOrDefault yields null when no entry matches, and SetRoundButtonSettings then
            // leaves the button's defaults in place.
            var homePageBtn1 =
                ApplicationSettings.Buttons.FirstOrDefault(x => x.Button == MobileApplicationSection.Button.HOME_PAGE_BUTTON_1);
            var homePageBtn2 =
                ApplicationSettings.Buttons.FirstOrDefault(x => x.Button == MobileApplicationSection.Button.HOME_PAGE_BUTTON_2);

            SetRoundButtonSettings(LeftRoundButton, homePageBtn1);
            SetRoundButtonSettings(RightRoundButton, homePageBtn2);
        }

        /// <summary>
        /// Maps a configured section to a command that opens its page. Sections not listed here
        /// return null.
        /// </summary>
        protected ICommand GetCommandForSection(MobileApplicationSection.Section section)
        {
            switch (section)
            {
                case MobileApplicationSection.Section.MERCHANDISE:
                    return new AsyncCommand(() => NavigationService.NavigateToAsync<ServicesPage>(true));
                case MobileApplicationSection.Section.PACKAGE:
                    return new AsyncCommand(() => NavigationService.NavigateToAsync<ServicePackagesPage>(true));                    
                case MobileApplicationSection.Section.CLASS:
                    return new AsyncCommand(() => NavigationService.NavigateToAsync<ClubSchedulePage>(true));
                case MobileApplicationSection.Section.TRAINER:
                    return new AsyncCommand(() => NavigationService.NavigateToAsync<TrainersPage>(true));
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Replaces the button's short label, description and command with server-configured
        /// values; null settings leave the button unchanged.
        /// </summary>
        protected void SetRoundButtonSettings(RobLabeledRoundButton button, Brasalia.Core.Api.Models.Serialize.MobileApplicationButton.Index buttonSettings)
        {
            if (buttonSettings == null)
                return;
            
            // Stores the button's service category as the current one. It is passed first to the
            // composite command, ahead of the section's navigation command.
            var filterResetCommand = new Command(() =>
            {
                Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = buttonSettings.ServiceCategory;
            });
            button.ShortLabel.Text = buttonSettings.Name;
            button.DescriptionLabel.Text = buttonSettings.Title;
            button.Command = new CompositeCommand(filterResetCommand, GetCommandForSection(buttonSettings.Section));
        }
    }
}
