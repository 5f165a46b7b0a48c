/*
 * Gives a client service package page a 16:9 cover image and a pause/resume flow for its
 * installments. SetupControls builds the controls once, and SetupLayout rebuilds the whole page
 * content from whatever PauseDurationLayout and PauseButtonLayout currently reference. So every
 * step that swaps one of those two properties must be followed by SetupLayout. The pause path runs
 * StartPauseServicePackage or ChangePausePeriod, then the confirm button, then PauseClientPackage.
 * OnPageLoaded switches to resume mode when Model already has a pause start date, and a successful
 * pause or resume reloads the page and rebuilds every control.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.ClientServicePackages.PauseInstallments;
using Member.Base.Api.Models.ClientServicePackages.UnpauseInstallments;
using Xamarin.Forms;
using ServicePackagesShow = Member.Base.Api.Models.Services.Show;
using ClientServicePackagesShow = Member.Base.Api.Models.Serialize.ClientServicePackage.Show; 
using Ioc = App.Platform.Ioc;
namespace Member.Base.Pages.ServicePackage
{
    /// <summary>
    /// The Provides attribute names ClientServicePackagePage as the type this class is supplied
    /// for.
    /// </summary>
    [Ioc.Provides(typeof(ClientServicePackagePage))]
    public class ProgressiveClientServicePackagePage : ClientServicePackagePage
    {
        /// <summary>
        /// Cover image at the top of the page: the package logo once a model is loaded, otherwise
        /// the club's default cover.
        /// </summary>
        protected Image ServiceImage;
        //Pause functionalities
        private Frame _pausedLayout;
        /// <summary>
        /// Holds the pause allowance text and the tappable date-range row shown while a pause is
        /// being set up but not yet confirmed.
        /// </summary>
        private StackLayout _nonPausedLayout;
        private Label _pauseLimitLabel;
        private Label _pausedLabel;
        private Label _datesRangeLabel;
        /// <summary>
        /// Points at either _pausedLayout or _nonPausedLayout, and SetupLayout puts whichever is
        /// referenced into the page; reassigning it has no visible effect until SetupLayout runs.
        /// </summary>
        private View PauseDurationLayout { get; set; }
        /// <summary>
        /// Replaced wholesale by SetupPauseButton, so any handler that reads this property later
        /// gets the newest instance.
        /// </summary>
        public LoadingStackLayout PauseButtonLayout { get; set; }


        protected override void SetupControls()
        {
            base.SetupControls();
            ServiceImage = new Image
            {
                Aspect = Aspect.AspectFit
            };
            // Shows the club's default cover before the model arrives; the null-conditional passes
            // null when there are no club settings.
            ServiceImage.SourceFromCache(Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.TrainerDefaultCoverWallUrl);

            //pause button layout
            PauseButtonLayout = new LoadingStackLayout()
            {
                StyleClass = new[]{"ProgressiveBottomLayoutPause"},
                ClassId = "Pause",
                IsVisible = false,
                Children = {
                    new Button
                    {
                        // The initial button only starts the pause flow; confirming is done by the
                        // replacement button that SetupPauseButton builds.
                        StyleClass = new []{"ProgressiveBottomLayoutButton"},
                        ClassId    = "Pause",
                        Text       = "PAUSE",
                        Command    = new Command(StartPauseServicePackage)
                    }
                }
            };

            //Pause package layout
            _pauseLimitLabel = new Label{ HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start};
            // Filled with the chosen "From … until …" range by SetupPauseDurationLayout.
            _datesRangeLabel = new Label(){VerticalOptions = LayoutOptions.Center};
            _pausedLabel = new Label{ HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold};

            // Shows a read-only message for a pause that already exists, with no tap handling.
            _pausedLayout = new Frame
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                CornerRadius = 0,
                IsVisible = false,
                BorderColor = Color.Transparent,
                Padding = new Thickness(0, 2),
                Margin = -1,
                Content = _pausedLabel
            };

            // Starts hidden; SetupPauseDurationLayout makes it visible once a pause start date is
            // set.
            _nonPausedLayout = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _pauseLimitLabel,
                    new Frame
                    {
                        HasShadow = false,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        CornerRadius = 0,
                        BorderColor = Color.Gray,
                        Padding = new Thickness(0, 2),
                        Margin = -1,
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                _datesRangeLabel,
                                new Label{ VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.EndAndExpand, Text = "Change"},
                                new TintImage
                                {
                                    StyleClass = new []
                                    {
                                        "ImageViewCellArrowImage"
                                    },
                                    ClassId    = "ViewCellArrowImage",
                                }

                            }
                        },
                        GestureRecognizers = {new TapGestureRecognizer{Command = new Command(ChangePausePeriod)}}
                    }
                },
            };

            // Defaults to the paused frame, which is hidden, so the page has a pause slot before
            // any pause state is known.
            PauseDurationLayout = _pausedLayout;
        }

        protected override void SetupLayout()
        {
            BuyButtonLayout.ClassId    = "ProgressiveBottomLayout";
            BuyButtonLayout.StyleClass = new[]
            {
                "ProgressiveBottomStackLayout"
            };
            // Overwrites the class and style set in SetupControls, so the button layout is styled
            // the same whether it came from there or from SetupPauseButton.
            PauseButtonLayout.ClassId    = "ProgressiveBottomLayout Pause";
            PauseButtonLayout.StyleClass = new[]
            {
                "ProgressiveBottomStackLayout", "ProgressiveBottomLayoutPause"
            };


            // Rebuilt from scratch on each call, picking up the current PauseDurationLayout and
            // PauseButtonLayout instances.
            Content = new RelativeLayout
            {
                Children =
                {
                    {ServiceImage, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Width / 16 * 9)},
                    {
                        new StackLayout
                        {
                            // The labels panel starts where the image ends (width 320 gives 320 /
                            // 16 * 9 = 180) and fills the rest of the height plus one extra unit.
                            StyleClass = new[]
                            {
                                "StackLayoutLabelsLayout"
                            },
                            ClassId = "LabelsLayout",
                            Children =
                            {
                                TitleLabel,
                                ExpirationLayout,
                                PriceValueLabel,
                                new ContentView
                                {
                                    StyleClass = new[]
                                    {
                                        "Separator"
                                    },
                                    ClassId = "Separator",
                                    StyleId = "Separator"
                                },
                                new ScrollView
                                {
                                    ClassId   = "Scroller",
                                    Content = DescriptionLabel
                                },
                                PauseDurationLayout,
                                PauseButtonLayout
                            }
                        },
                        Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width / 16 * 9),Constraint.RelativeToParent(parent => parent.Width),
                        Constraint.RelativeToParent(parent => parent.Height - (parent.Width / 16 * 9) + 1)
                    }
                }
            };
        }

        /// <summary>
        /// Picks the paused or non-paused layout and fills its labels from Model's pause dates; the
        /// caller must then run SetupLayout.
        /// </summary>
        private void SetupPauseDurationLayout(bool alreadyPaused = false)
        {
            if (alreadyPaused)
            {
                // Stays empty, leaving the frame blank, unless both pause dates are set.
                var message = string.Empty;

                if (Model.PauseStartOn != null)
                    if (Model.PauseEndOn != null)
                    {
                        message = "This package will be pause from " + Model.PauseStartOn.Value.ToString("dd/MM/yy", Localization.Culture) + " until " +
                                  Model.PauseEndOn.Value.ToString("dd/MM/yy", Localization.Culture);

                        // A pause already in effect replaces the scheduled-pause wording with only
                        // its end date.
                        if(Model.Paused)
                            message = "Package is currently paused until " + Model.PauseEndOn.Value.ToString("dd/MM/yy", Localization.Culture);
                    }

                _pausedLabel.Text = message;
                PauseDurationLayout = _pausedLayout;
            }
            else
            {
                // Remaining weeks are the limit minus weeks used, clamped at zero: limit 4 and
                // used 1 gives 3, and used 5 gives 0.
                if (Model.ServicePackage.PauseAllowanceLimit != null)
                    _pauseLimitLabel.Text = $"You may pause this package for a maximum of {Math.Max((int)(Model.ServicePackage.PauseAllowanceLimit - Model.PauseAllowanceUsed), 0)} weeks";

                if(Model.PauseStartOn != null)
                    if (Model.PauseEndOn != null)
                    {
                        _datesRangeLabel.Text = "From " + Model.PauseStartOn.Value.ToString("dd/MM/yy", Localization.Culture) + " until " +
                                                Model.PauseEndOn.Value.ToString("dd/MM/yy", Localization.Culture);
                    }


                // In the non-paused branch the slot switches to the editable range row.
                PauseDurationLayout = _nonPausedLayout;
            }

            // Shown when the package is paused or a pause start date exists, in either branch.
            PauseDurationLayout.IsVisible = Model.Paused || Model.PauseStartOn != null;
        }

        protected async void StartPauseServicePackage()
        {
            // Proposes a one-week pause from the first offered date; with no offered dates only an
            // error alert appears.
            if (Model.PossiblePauseDates.Count > 0)
            {
                Model.PauseStartOn = Model.PossiblePauseDates.First();
                Model.PauseEndOn   = Model.PauseStartOn.Value.AddDays(7);

                // Order matters: both layout properties are replaced first, then SetupLayout
                // places them.
                SetupPauseDurationLayout();
                SetupPauseButton();
                SetupLayout();
            }
            else
            {
                await DisplayAlert("Error", "There are no dates for using the pause", "OK");
            }
        }

        /// <summary>
        /// Swaps in a visible button whose label and action depend on alreadyPaused, showing a
        /// loading state while the request runs.
        /// </summary>
        private void SetupPauseButton(bool alreadyPaused = false)
        {
            PauseButtonLayout = new LoadingStackLayout
            {
                StyleClass = new[] { "ProgressiveBottomStackLayout", "ProgressiveBottomLayoutPause" },
                ClassId = "ProgressiveBottomLayout Pause",
                IsVisible = true,
                Children = {
                    new Button
                    {
                        StyleClass = new []{"ProgressiveBottomLayoutButton"},
                        ClassId    = "ProgressiveBottomLayout Pause",
                        Text       = alreadyPaused ? "RESUME" : "CONFIRM PAUSE",
                        Command    = new Command(async () =>
                        {
                            PauseButtonLayout.IsLoading = true;
                            if(alreadyPaused)
                                await UnPauseClientPackage();
                            else
                                await PauseClientPackage();
                            PauseButtonLayout.IsLoading = false;
                        })
                    }
                }
            };
        }

        /// <summary>
        /// Sends the pause request; a non-success status does nothing, and any exception, including
        /// a missing pause date, ends in the error alert.
        /// </summary>
        private async Task PauseClientPackage()
        {
            try
            {
                var servicesController = new ClientServicePackagesController();
                // Duration is whole weeks, truncated: 7 days gives 1 and 10 days also gives 1.
                var response = await servicesController.PauseInstallmentsAsync(
                    Model.Id,
                    new Request
                    {
                        Pause = new Request.PauseHash
                        {
                            Since = Model.PauseStartOn.Value,
                            Duration = Math.Abs((Model.PauseEndOn.Value.Date - Model.PauseStartOn.Value.Date).Days) / 7
                        }
                    });

                if (response.IsSuccessStatusCode)
                {
                    await LoadPageAsync();
                    await DisplayAlert("Paused",
                        "Package successfully paused  from " + Model?.PauseStartOn?.ToString("dd/MM/yy", Localization
                            .Culture) + " until " +
                        Model?.PauseEndOn?.ToString("dd/MM/yy",
                            Localization
                                .Culture), "Ok");
                    // Hides the pause controls at once, before the queued rebuild runs.
                    PauseButtonLayout.IsVisible  = false;
                    PauseDurationLayout.IsVisible  = false;

                    // Runs on the main thread and rebuilds every control, then reapplies
                    // OnPageLoaded so the page reflects the reloaded model.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetupControls();
                        SetupLayout();
                        OnPageLoaded();
                    });
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "It appears you cannot pause this package", "Ok");
            }
        }
        /// <summary>
        /// Sends the resume request with no body and then follows the same reload, hide and rebuild
        /// steps as the pause path.
        /// </summary>
        private async Task UnPauseClientPackage()
        {
            try
            {
                var servicesController = new ClientServicePackagesController();
                var response = await servicesController.UnpauseInstallmentsAsync(Model.Id, null);

                if (response.IsSuccessStatusCode)
                {
                    await LoadPageAsync();
                    await DisplayAlert("Resumed",
                        "Package successfully resumed", "Ok");
                    PauseButtonLayout.IsVisible  = false;
                    PauseDurationLayout.IsVisible  = false;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetupControls();
                        SetupLayout();
                        OnPageLoaded();
                    });
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "It appears you cannot resume this package", "Ok");
            }
        }

        /// <summary>
        /// Flashes the range row from 0.4 to full opacity, then opens the pause period page with
        /// this page's Model and a callback.
        /// </summary>
        protected async void ChangePausePeriod()
        {
            PauseDurationLayout.Animate("PauseDurationLayoutTap", d => PauseDurationLayout.Opacity = d, 0.4, 1.0, 16);

            await NavigationService.NavigateToAsync<ClientServicePackagesShow, ClientServicePackagePausePage>(page => page.OnPeriodChosen = OnPeriodChosen, Model, true);
        }

        /// <summary>
        /// Called back by the pause period page to redraw the range row and confirm button from
        /// Model's current pause dates.
        /// </summary>
        private void OnPeriodChosen()
        {
            SetupPauseDurationLayout();
            SetupPauseButton();
            SetupLayout();
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();
            // Title styling is reapplied on every load, including the rebuilds after a pause or
            // resume.
            TitleLabel.Text          = UIConfig.ToUpperIfConfigured(TitleLabel.Text);
            TitleLabel.StyleClass    = new []{"ProgressiveBold"};
            TitleLabel.ClassId       = TitleLabel.ClassId + " ProgressiveBold";

            // With no model, only the title styling is applied.
            if(Model == null)
                return;

            ServiceImage.SourceFromCache(Model.ServicePackage?.LogoUrl, Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.TrainerDefaultCoverWallUrl);
            // Visibility follows the package's pause allowance, though the branch below replaces
            // the layout with one that is always visible.
            PauseButtonLayout.IsVisible = Model.ServicePackage?.PauseAllowanceEnabled ?? false;

            // A stored pause start date puts the page into resume mode: a fixed pause message and
            // a RESUME button.
            if (Model.PauseStartOn != null)
            {
                SetupPauseDurationLayout(alreadyPaused: true);
                SetupPauseButton(alreadyPaused:true);
                SetupLayout();
            }
        }
    }
}
