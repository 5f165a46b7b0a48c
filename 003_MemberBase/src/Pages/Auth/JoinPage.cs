/*
 * Sign-up screen for new members. SetupControls builds the name and email entries, a hidden
 * home-location picker and the Join and Sign In buttons. SetupLayout places those controls in a
 * RelativeLayout whose sizes subtract KeyboardHeight, so SetupControls must run first. SetupLayout
 * also chains the Return keys from first name to surname to email to Join. LoadPageAsync fills
 * _clubList only when the picker is visible, and the picker's tap handler sets _selectedClub. Join
 * sends the name, the email and either the picked location or DefaultHomeLocationId, then opens
 * JoinSuccessPage or shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api.Controllers.Clubs;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models;
using Brasalia.Core.Api.Models.Serialize.Location;
using Member.Base.Api.Controllers;
using Member.Base.Api.Models.Sessions.SignUp;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using LocationsIndex = Brasalia.Core.Api.Models.Locations.Index;
using PlatformApplication = App.Platform.Forms.Application;
using Index = Brasalia.Core.Api.Models.Serialize.Location.Index;

namespace Member.Base.Pages.Auth
{
    [Provides(typeof(JoinPage))]
    public class JoinPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Holds the locations from LoadPageAsync. It stays null while the picker is hidden or if
        /// the request fails, and then tapping the picker does nothing.
        /// </summary>
        private List<Index> _clubList;
        /// <summary>
        /// Null until a location is picked in the action sheet. While it is null, Join uses
        /// DefaultHomeLocationId.
        /// </summary>
        protected Index _selectedClub;
        
        protected override bool IsBottomTabBarEnabled => false;
        protected override bool UseSafeAreaOnPage => false;
        /// <summary>
        /// Static, so one value is shared by every JoinPage instance. If it is null and no club was
        /// picked, HomeLocationId is sent as null.
        /// </summary>
        public static int? DefaultHomeLocationId { protected get; set; }
        
        public StackLayout OuterStackLayout { get; set; }
        public StackLayout InnerStackLayout { get; set; }
        
        public Image BackgroundImageControl { get; set; }
        
        public ExtendedEntry FirstNameEntry { get; set; }
        public ExtendedEntry SurnameEntry { get; set; }
        public ExtendedEntry EmailEntry { get; set; }
        public StackLayout SelectHomeLocationLayout { get; set; }
        public Label SelectHomeLocationLabel { get; set; }
        public View JoinButton { get; set; }
        public View SignInButton { get; set; }
        public LoadingStackLayout JoinButtonLoadingStackLayout { get; set; }
        public Image PoweredByBrasaliaImage { get; set; }
        
        
        
        protected override void SetupControls()
        {
            base.SetupControls();
            
            HideNavigationBar();
            
            BackgroundImageControl = new Image();
            BackgroundImageControl.SetStyleClass("BackgroundImageControl");
            
            SelectHomeLocationLabel = new Label
            {
                Text = Localization.JoinPage.SelectHomeLocationLabel
            };
            SelectHomeLocationLabel.SetStyleClass("SelectHomeLocationLabel");

            // The picker starts hidden (IsVisible = false), and LoadPageAsync checks that flag
            // before it fetches any locations.
            SelectHomeLocationLayout = new StackLayout
            {
                StyleId = "SelectHomeLocation",
                Children =
                {
                    SelectHomeLocationLabel,
                    new TintImage
                    {
                        StyleId = "RightArrow",
                        StyleClass = new[] {"RightArrow"}
                    }
                },
                IsVisible = false,
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            // With no locations loaded there is nothing to offer, so the tap is
                            // ignored rather than opening an empty sheet.
                            if (_clubList == null || !_clubList.Any())
                            {
                                return;
                            }

                            // The sheet lists the location names in _clubList order and has no
                            // destructive button. The reply is the text of the button that was
                            // tapped.
                            var resp = await DisplayActionSheet(
                                Localization.JoinPage.SelectHomeLocationLabel,
                                Localization.JoinPage.CancelButton,
                                null,
                                _clubList.Select(c => c.Name).ToArray());

                            // Cancelling keeps the earlier selection and label text unchanged.
                            if (resp == Localization.JoinPage.CancelButton)
                            {
                                return;
                            }

                            // Matched by name, so when two locations share a name the first one in
                            // the list is taken. If nothing matches, the selection becomes null.
                            _selectedClub = _clubList.FirstOrDefault(x => x.Name == resp);
                            SelectHomeLocationLabel.Text = resp;
                        })
                    }
                }
            };
            SelectHomeLocationLayout.SetStyleClass("SelectHomeLocationLayout");
            
            FirstNameEntry = new ExtendedEntry
            {
                Placeholder = Localization.JoinPage.FirstnamePlaceholder,
                StyleId = "FirstNameEntry",
                IOSReturnKey = ExtendedEntry.IOSReturnKeyEnum.Next
            };
            
            SurnameEntry = new ExtendedEntry
            {
                Placeholder = Localization.JoinPage.SurnamePlaceholder,
                StyleId = "SurnameEntry",
                IOSReturnKey = ExtendedEntry.IOSReturnKeyEnum.Next
            };
            
            EmailEntry = new ExtendedEntry
            {
                Placeholder = Localization.JoinPage.EmailPlaceholder,
                StyleId = "EmailEntry",
                Keyboard = Keyboard.Email,
                IOSReturnKey = ExtendedEntry.IOSReturnKeyEnum.Join
            };

            // Join is async void, so the command returns at once while the sign-up request is
            // still running.
            JoinButton = new Button
            {
                Text = Localization.JoinPage.JoinButtonText,
                Command = new Command(Join)
            };
            JoinButton.SetStyleClass("JoinButton");
            
            JoinButtonLoadingStackLayout = new LoadingStackLayout
            {
                Children =
                {
                    JoinButton
                }
            };
            
            SignInButton = new Button
            {
                Text = Localization.JoinPage.SignInButtonText,
                Command = new Command(() =>
                {
                    (Resolver.Resolve<PlatformApplication>() as Application).ShowLoginPage(false);
                }),
                ClassId = "SignInButton"
            };
            SignInButton.SetStyleClass("SignInButton");

            PoweredByBrasaliaImage = new Image
            {
                ClassId = "PoweredByBrasalia"
            };
            PoweredByBrasaliaImage.SetStyleClass("PoweredByBrasaliaImage");
        }

        protected override async Task LoadPageAsync()
        {
            await base.LoadPageAsync();
            
            // Locations are requested only when the picker is shown. Otherwise _clubList stays
            // null.
            if (SelectHomeLocationLayout.IsVisible)
            {
                // Asks for the non-hidden locations sorted by name, which is the order the action
                // sheet then shows.
                var response =
                    await new LocationsController().IndexAsync(new LocationsIndex.Request
                    {
                        UnifiedSorting = new LocationsIndex.Request.UnifiedSortingHash
                        {
                            Name = true
                        },
                        UnifiedFilters = new LocationsIndex.Request.UnifiedFiltersHash
                        {
                            Hidden = false
                        }
                    });

                // On a failed status the list is left as it was, so the picker stays inert.
                if (response.IsSuccessStatusCode)
                {
                    _clubList = response.Locations;
                }
            }
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // Wires the Completed handlers here, after SetupControls has created the entries they
            // use.
            SubscribeKeyboard();

            InnerStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    SelectHomeLocationLayout,
                    FirstNameEntry,
                    SurnameEntry,
                    EmailEntry,
                    JoinButtonLoadingStackLayout,
                    new StackLayout
                    {
                        ClassId = "Buttons",
                        Children =
                        {
                            SignInButton
                        }
                    }
                }
            };
            InnerStackLayout.SetStyleClass("InnerStackLayout");
            
            OuterStackLayout = new StackLayout
            {
                Children =
                {
                    InnerStackLayout
                }
            };
            
            // The background keeps the full parent size but moves up by KeyboardHeight, so it
            // slides rather than squashes. The content stack instead loses KeyboardHeight from its
            // height, which keeps the form centred above the keyboard.
            Content = new RelativeLayout
            {
                Children =
                {
                    {
                        BackgroundImageControl,
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(p => -KeyboardHeight),
                        Constraint.RelativeToParent(p => p.Width),
                        Constraint.RelativeToParent(p => p.Height)
                    },
                    // We use RelativeLayout for the Fill property of VerticalOptions
                    // since we need to relativate instead of fixating. 
                    // It also allows us to vertically center the content.
                    {
                        OuterStackLayout,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(p => p.Width),
                        Constraint.RelativeToParent(p => p.Height - KeyboardHeight)
                    }
                }
            };

            if (ShowPoweredByBrasaliaLogo)
            {
#pragma warning disable RCS1196, RCS1032
                // The logo is half the parent width with a height of 0.19 of that width, inset 20
                // from the right and bottom edges above the keyboard. For example, on a 400-wide
                // parent it is 200 by 38, with x = 400 - 200 - 20 = 180 and y = height -
                // KeyboardHeight - 38 - 20.
                var aspect = 0.19;
                var padding = 20;
                var cf = 0.5;
                (Content as RelativeLayout).Children.Add(
                    PoweredByBrasaliaImage,
                    Constraint.RelativeToParent(p => p.Width - cf * p.Width - padding),
                    Constraint.RelativeToParent(p => p.Height - KeyboardHeight - cf * aspect * p.Width - padding),
                    Constraint.RelativeToParent(p => cf * p.Width),
                    Constraint.RelativeToParent(p => cf * aspect * p.Width)
                );
#pragma warning restore RCS1196, RCS1032
            }

            // Runs after Content and the optional logo are in place, so whatever it refreshes
            // includes them.
            ReloadContent();
        }

        /// <summary>
        /// Subclasses can override this to return false, and the logo is then never added to the
        /// layout.
        /// </summary>
        protected virtual bool ShowPoweredByBrasaliaLogo => true;

        /// <summary>
        /// Reachable both from the Join button and from Return in the email entry. Nothing blocks a
        /// second call while one is still loading.
        /// </summary>
        protected virtual async void Join()
        {
            // Shows the loading state around the Join button for the length of the request.
            JoinButtonLoadingStackLayout.IsLoading = true;

            // The full name is first name, one space, surname. Empty entries keep the space, so
            // "Ann" with no surname gives "Ann ". The email is sent as typed.
            var request = new Request
            {
                User = new Request.UserHash
                {
                    Name = $"{FirstNameEntry.Text} {SurnameEntry.Text}",
                    Email = EmailEntry.Text,
                    HomeLocationId = _selectedClub?.Id ?? JoinPage.DefaultHomeLocationId
                }
            };
            
            // The request carries the name, email and HomeLocationId built above.
            var response =
                await new SessionsController().SignUpAsync(request);

            // Only the status code decides between success and failure.
            if (response.IsSuccessStatusCode)
            {
                // On success JoinSuccessPage is set as the navigation root.
                await NavigationService.SetRootAsync<JoinSuccessPage>();
            }
            else
            {
                // Any non-success response shows the same localized failure alert, and the entries
                // keep what was typed.
                await DisplayAlert(Localization.JoinPage.FailureAlert);
            }
            
            // Clears the loading state after either branch, so the button can be used again after
            // a failure.
            JoinButtonLoadingStackLayout.IsLoading = false;

        }

        /// <summary>
        /// KeyboardHeight is read inside the RelativeLayout constraints, so forcing a layout makes
        /// them recompute for the keyboard that just appeared. The work is queued on the main
        /// thread because it touches the UI.
        /// </summary>
        public override void OnKeyboardShown()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IOSAnimate.Invoke(() =>
                {
                    (Content as RelativeLayout)?.ForceLayout();
                });
            });
        }

        /// <summary>
        /// Virtual, so subclasses can change how the Return keys move between fields.
        /// </summary>
        protected virtual void SubscribeKeyboard()
        {
            // Return in the first name entry moves focus to the surname entry.
            FirstNameEntry.Completed += delegate
            {
                SurnameEntry.Focus();
            };

            // Return in the surname entry moves focus to the email entry.
            SurnameEntry.Completed += delegate
            {
                EmailEntry.Focus();
            };
            
            EmailEntry.Completed += delegate
            {
                // Return in the email entry submits the form the same way the Join button does.
                Join();
            };
        }
    }
}
