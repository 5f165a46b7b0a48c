/*
 * Shows a trainer's profile with cover and profile images, name, biography and qualifications,
 * plus buttons for booking, buying service packages and sending feedback. SetupControls creates
 * the controls and their navigation commands, and SetupLayout places them in a grid with the info
 * section inside a scroll view. LoadPageAsync fetches the trainer by ModelId and, when the bottom
 * bar is enabled, the service packages for that trainer in the current category and location.
 * OnPageLoaded then fills the labels, binds the images to the trainer, and builds the bottom bar
 * from the HideBuyButton and HideBookButton flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.ServicePackages.Index;
using Member.Base.Pages.Feedback;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Services;
using Xamarin.Forms;
using ServicePackageIndex = Member.Base.Api.Models.Serialize.ServicePackage.Index;
using TrainerIndex = Member.Base.Api.Models.Serialize.Trainer.Index;

namespace Member.Base.Pages.Trainers
{
    [Provides(typeof(TrainerPage))]
    public class TrainerPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Id of the trainer that LoadPageAsync fetches; set it before the page loads.
        /// </summary>
        public long ModelId { get; set; }

        public TrainerIndex ModelIndex { get; set; }

        public Show Model { get; set; }

        /// <summary>
        /// When false, service packages are not fetched and no bottom bar is added.
        /// </summary>
        protected virtual bool IsBottomLayoutEnabled => true;

        protected List<ServicePackageIndex> ServicePackages { get; set; }
        protected bool HideBuyButton { get; set; }
        protected bool HideBookButton { get; set; }

        protected Grid PageLayout { get; set; }

        public PickImageControl CoverImage { get; set; }

        public PickImageControl ProfileImage { get; set; }

        public Button BookButton { get; set; }

        public Label NameLabel { get; set; }

        public Label BiographyTitleLabel { get; set; }

        public HtmlLabel BiographyLabel { get; set; }

        public Label QualificationsTitleLabel { get; set; }

        public HtmlLabel QualificationsLabel { get; set; }

        public Button ServicePackagesButton { get; set; }

        public Button ToolbarLayoutMessage { get; set; }

        /// <summary>
        /// Holds the package and book buttons. It is built in SetupLayout but added to PageLayout
        /// only in OnPageLoaded, once the flags are known.
        /// </summary>
        private Grid _bottomLayout;

        protected override void SetupControls()
        {
            base.SetupControls();

            ToolbarLayoutMessage = new Button
            {
                StyleClass = new []{"ToolbarLayoutMessage"},
                Command = new AsyncCommand(async () =>
                    {
                        // The feedback page receives the loaded trainer, which is null if loading
                        // failed.
                        await NavigationService.NavigateToAsync<FeedbackPage>(page => page.Trainer = Model, true);
                    }
                )
            };

            // The cover placeholder comes from the current club settings. Its AttachmentProperty
            // is bound to CoverPhoto, which resolves once OnPageLoaded sets the BindingContext to
            // the trainer.
            CoverImage = new PickImageControl
            {
                Placeholder = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.TrainerDefaultCoverWallUrl,
                Enabled = false
            };

            CoverImage.SetStyleClass("CoverPickImageControl");
            CoverImage.SetBinding(PickImageControl.AttachmentProperty, "CoverPhoto");

            ProfileImage = new PickImageControl
            {
                StyleClass = new []{"ProfilePickImageControl"},
                Placeholder = "trainer_profile_image_placeholder",
                Enabled = false
            };

            ProfileImage.SetStyleClass("ProfilePickImageControl");
            ProfileImage.SetBinding(PickImageControl.AttachmentProperty, "Image");

            BookButton = new Button
            {
                StyleClass = new []{"ProgressiveBottomLayoutButton"},
                Text = Localization.TrainerPage.BookButton,
                Command = new AsyncCommand(async ()=> await NavigationService.NavigateToAsync<TrainerActivitiesPage>(page => page.Trainer = Model, true))
            };

            NameLabel = new Label();
            NameLabel.SetStyleClass("RelativeLayoutLabelName");

            BiographyTitleLabel = new Label { Text = Localization.TrainerPage.BiographyTitle };
            BiographyTitleLabel.SetStyleClass("TitleLabel");

            BiographyLabel = new HtmlLabel();
            BiographyLabel.SetStyleClass("BiographyLabel");

            QualificationsTitleLabel = new Label { Text = Localization.TrainerPage.QualificationsTitle };
            QualificationsTitleLabel.SetStyleClass("TitleLabel");

            QualificationsLabel = new HtmlLabel();
            QualificationsLabel.SetStyleClass("BiographyLabel");

            ServicePackagesButton = new Button
            {
                StyleClass = new []{"ProgressiveBottomLayoutButton"},
                Text = Localization.TrainerPage.ServicePackagesButton,
                Command = new AsyncCommand(async ()=> await NavigationService.NavigateToAsync<TrainerServicePackagesPage>(page => page.Trainer = Model, true))
            };
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            PageLayout = new Grid();
            PageLayout.SetStyleClass("PageLayout");

            var infoSection = GetInfoSection();
            // The separator goes at index 1, just after NameLabel.
            infoSection.Children.Insert(1, new ContentView { StyleClass = new[] { "Separator" } });

            // Blank lines around the section titles space them from the text above and below.
            BiographyTitleLabel.Text = $"\n{BiographyTitleLabel.Text}\n";
            QualificationsTitleLabel.Text = $"\n{QualificationsTitleLabel.Text}\n";

            _bottomLayout = new Grid();
            _bottomLayout.SetStyleClass("BottomPageLayout");

            PageLayout.Children.Add(CoverImage);
            PageLayout.Children.Add(ProfileImage, 0, 1);
            PageLayout.Children.Add(new ScrollView { Content = infoSection }, 0, 2);

            // Row 3 is left free for the bottom bar that OnPageLoaded adds.
            Content = PageLayout;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();
            ToolbarElements.Add(ToolbarLayoutMessage);
        }

        /// <summary>
        /// Orders the info section as name, biography title and text, then qualifications title and
        /// text. SetupLayout later inserts a separator after the name.
        /// </summary>
        private StackLayout GetInfoSection()
        {
            var stackLayout = new StackLayout();
            stackLayout.StyleClass = new[] { "RelativeLayoutScrollViewStackLayout" };

            stackLayout.Children.Add(NameLabel);
            stackLayout.Children.Add(BiographyTitleLabel);
            stackLayout.Children.Add(BiographyLabel);
            stackLayout.Children.Add(QualificationsTitleLabel);
            stackLayout.Children.Add(QualificationsLabel);

            return stackLayout;
        }

        protected override async Task LoadPageAsync()
        {
            // On a failed response Model keeps its earlier value, which is null on a first load.
            // In that case the package request is skipped and OnPageLoaded returns early.
            var response = await new TrainersController().ShowAsync(ModelId);
            if (response.IsSuccessStatusCode)
            {
                Model = response.Trainer;
            }

            if (IsBottomLayoutEnabled && Model != null)
            {
                // Packages are filtered to this trainer and, when one is current, to the current
                // service category and location.
                var request = new Request
                {
                    UnifiedFilters = new Request.UnifiedFiltersHash
                    {
                        ServiceCategoryId = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id,
                        LocationId = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current?.RealId,
                        TrainerId = Model.Id
                    }
                };
                var servicePackageResponse = await new ServicePackagesController().IndexAsync(request);

                ServicePackages = servicePackageResponse.ServicePackages;
                // An empty list gives true and a non-empty list gives false. A null list makes the
                // negation null, which ?? turns into false, so the buy button is still shown.
                HideBuyButton = !ServicePackages?.Any() ?? false;
            }
        }

        protected override void OnPageLoaded()
        {
            if (Model == null)
                return;

            // The bar is built only when at least one of the two buttons is to be shown.
            if (IsBottomLayoutEnabled && (!HideBuyButton || !HideBookButton))
            {
                // Cleared first so that a reload does not add the buttons a second time.
                _bottomLayout.Children.Clear();
                if (!HideBuyButton && !HideBookButton)
                {
                    // Two equal star columns sit around a 2-unit divider: packages button on the
                    // left, divider in the centre, book button on the right.
                    _bottomLayout.ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition {Width = 2},
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                    };
                    _bottomLayout.Children.Add(ServicePackagesButton);
                    _bottomLayout.Children.Add(new ContentView{StyleClass = new[] { "ProgressiveBottomLayoutContentView" }}, 1, 0);
                    _bottomLayout.Children.Add(BookButton, 2, 0);
                }
                else if(HideBuyButton != HideBookButton)
                {
                    _bottomLayout.ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                    };
                    // With only one button shown, it fills the single column: BookButton when
                    // buying is hidden, otherwise ServicePackagesButton.
                    _bottomLayout.Children.Add(HideBuyButton ? (View)BookButton : ServicePackagesButton, 0, 0);
                }

                PageLayout.Children.Add(_bottomLayout, 0, 3);
            }

            NameLabel.Text = Model.Name.ToUpperIfConfigured();
            NameLabel.StyleClass = new[] { "RelativeLayoutLabelName", "ProgressiveBold" };

            // Each section's title and text are hidden together when the field is null or empty.
            BiographyTitleLabel.IsVisible = !string.IsNullOrEmpty(Model.Bio);
            BiographyLabel.IsVisible = !string.IsNullOrEmpty(Model.Bio);
            if (!string.IsNullOrEmpty(Model.Bio))
            {
                // Plain newlines are turned into <br/> tags so the line breaks survive in the HTML
                // text.
                BiographyLabel.Text = Model.Bio.Replace("\n", "<br/>");
            }
            
            QualificationsTitleLabel.IsVisible = !string.IsNullOrEmpty(Model.Qualifications);
            QualificationsLabel.IsVisible = !string.IsNullOrEmpty(Model.Qualifications);
            if (!string.IsNullOrEmpty(Model.Qualifications))
            {
                QualificationsLabel.Text = Model.Qualifications.Replace("\n", "<br/>");
            }

            // Setting the binding context resolves the Image and CoverPhoto bindings made in
            // SetupControls.
            ProfileImage.BindingContext = Model;
            CoverImage.BindingContext = Model;
        }
    }
}
