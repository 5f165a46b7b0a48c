/*
 * Shows one service, fetched by ModelId, with its title, duration, group size and description, a
 * star toggle in the toolbar and a book button. SetupControls builds the controls, SetupLayout
 * arranges them and SetupToolbar adds the star. LoadPageAsync stores the fetched service in Model,
 * and OnPageLoaded copies it into the labels and the star styling. Starring, booking and
 * OnPageLoaded all read Model and return early while it is null. ProgressiveServicePage reuses
 * these controls and Model but supplies its own layout.
 */
using System.Threading.Tasks;
using Member.Base.Api.Models.Serialize.Service;
using App.Platform.Forms.Pages;
using Xamarin.Forms;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.Services.Show;
using Member.Base.Pages.Schedule;
using App.Platform.Forms.Controls;
using App.Platform.Commands;
using App.Platform;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using System;
using Member.Base.Api.Controllers.Tags;

using SmartVideoView = App.Platform.Forms.SmartVideoView;

namespace Member.Base.Pages.Services
{
    [Provides(typeof(ServicePage))]
    public class ServicePage : AsyncContentPageWithIntent<EmptyIntent>
    {
		public Label TitleLabel
		{
			get;
			set;
		}
		public Label DescriptionLabel
		{
			get;
			set;
		}
		public Label DurationLabel
		{
			get;
			set;
		}
		public Label GroupSizeLabel
		{
			get;
			set;
		}
		public Image LogoImage 
		{ 
			get; 
			set;
		}
		public Button BookButton
		{
			get;
			set;
		}
        /// <summary>
        /// Wraps the star button on iOS only; on other platforms it stays null, so the loading
        /// indicator appears only on iOS.
        /// </summary>
        protected LoadingStackLayout ToolbarStarButtonLoadingStackLayout
        {
            get;
            set;
        }
		protected SmartVideoView VideoView
		{
			get;
			set;
		}

		/// <summary>
		/// Id of the service that LoadPageAsync requests.
		/// </summary>
		public long ModelId
        {
            get;
            set;
        }
        /// <summary>
        /// The fetched service. It is null until a load succeeds, and each handler here that reads
        /// it returns early while it is null.
        /// </summary>
        public Show Model
        {
            get;
            set;
        }

        /// <summary>
        /// Creates every control that the layouts and OnPageLoaded use; ProgressiveServicePage's
        /// layout depends on TitleLabel, DescriptionLabel and BookButton created here.
        /// </summary>
        protected override void SetupControls()
        {
            Title = Localization.ServicePage.Title;

            TitleLabel = new Label
            {
                StyleClass = new[] { "StackLayoutStackLayoutLabelTitleLabel" },
                ClassId = "TitleLabel",
                StyleId = "TitleLabel"
            };

            DurationLabel = new Label
            {
                ClassId = "DurationLabel",
                StyleId = "DurationLabel"
            };

            DescriptionLabel = new Label
            {
                StyleClass = new[] { "ScrollerStackLayoutLabel" },
                ClassId = "DescriptionLabel",
                StyleId = "DescriptionLabel"
            };

            GroupSizeLabel = new Label
            {
                ClassId = "GroupSizeLabel",
                StyleId = "GroupSizeLabel"
            };

            VideoView = new SmartVideoView
            {
                ClassId = "Service Video View",
                StyleId = "Service Video View"
            };

            LogoImage = new Image();

			BookButton = new Button
			{
				StyleClass = new[] { "BookSectionBookButton", "ProgressiveBottomLayoutButton" },
				Text = Localization.ServicePage.BookButtonText,
                StyleId = "BookButton",
				Command = new AsyncCommand(async () =>
				{
					if (Model == null) 
						return;

					// Group services open the club schedule with an Index that carries only Id and
					// title. All others open the time slot picker with the full Model; for
					// example, GroupSize 8 goes to ClubSchedulePage and GroupSize 1 to
					// TimeslotsPage.
					if (Model.GroupSize > 1)
					{
						await NavigationService.NavigateToAsync<ClubSchedulePage>(page =>
						{
							page.Service = new Member.Base.Api.Models.Serialize.Service.Index
							{
								Id = Model.Id,
								ServiceTitle = Model.ServiceTitle
							};
						});
					}
					else
					{
						await NavigationService.NavigateToAsync<TimeslotsPage>(page =>
						{
							page.Service = Model;
						});
					}
				})
			};
        }
        
		protected override void SetupLayout()
		{
			StackLayout parent = new StackLayout();
			parent.Children.Add(new StackLayout
			{
				Children =
				{
					TitleLabel,
					new StackLayout
					{
                        ClassId = "BookSection",
                        Children =
                        {
							new StackLayout
							{
								Children =
								{
									DurationLabel,
									GroupSizeLabel
								}
							},
							BookButton
						}
					},
					new StackLayout
					{
						Children =
						{
							new ScrollView { Content = DescriptionLabel }
						},
						ClassId = "DescriptionLabel"
					},
				}
			});
			Content = parent;
		}
		/// <summary>
		/// Declared async void because it is bound as a Command action, so callers cannot await it.
		/// </summary>
		protected async void ToggleStarred()
        {
            if (Model == null)
                return;

            if (ToolbarStarButtonLoadingStackLayout != null)
            {
                ToolbarStarButtonLoadingStackLayout.IsLoading = true;
            }
            // The flag is flipped on Model before the request is sent, and the response is not
            // read, so the star afterwards follows the local value.
            Model.Starred = !Model.Starred;
            Member.Base.Api.Models.Stars.Touch.Response response = await new StarsController().StarService(Model.Id, Model.Starred);
            if (ToolbarStarButtonLoadingStackLayout != null)
            {
                ToolbarStarButtonLoadingStackLayout.IsLoading = false;
			}
			// Re-running OnPageLoaded restyles the star from the new Starred value; in
			// ProgressiveServicePage it also refills that page's extra labels.
			OnPageLoaded();
		}

		protected override async Task LoadPageAsync()
		{
			Response response = await new ServicesController().ShowAsync(ModelId);
			if (!response.IsSuccessStatusCode)
			{
				OnPageFailed();
				return;
			}
			// Model is replaced only on success; on failure OnPageFailed runs and Model keeps its
			// previous value.
			Model = response.Service;
		}
		protected override void SetupToolbar()
        {
            base.SetupToolbar();
            ToolbarStarButton = new Button
            {
                StyleClass = new[] { "ToolbarLayoutButtonEmptyToolbarStarButton" },
				StyleId = "Empty Toolbar Star Button",
                ClassId = "EmptyToolbarStarButton",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Command = new Command(ToggleStarred)
            };
            // On iOS the star is placed inside a LoadingStackLayout so ToggleStarred can show
            // progress. Insert(0) puts it ahead of the elements the base toolbar added.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarStarButtonLoadingStackLayout = new LoadingStackLayout
                {
                    Children =
                    {
                        ToolbarStarButton
                    }
                };
                ToolbarElements.Insert(0, ToolbarStarButtonLoadingStackLayout);
            }
            else
            {
                ToolbarElements.Insert(0, ToolbarStarButton);
            }
        }

		protected override void OnPageLoaded()
		{
			if (Model == null)
				return;

			TitleLabel.Text = Model.ServiceTitle;
			DescriptionLabel.Text = Model.Declaration;

			// Hours and minutes are passed to the localized format as separate arguments.
			DurationLabel.Text = string.Format(Localization.ServicePage.DurationLabelFormat, Model.DurationInHours, Model.DurationInMinutes);
            GroupSizeLabel.Text = string.Format(Localization.ServicePage.GroupSizeLabelFormat, Model.GroupSize);
            
            // The video view is hidden when VideoUrl is null or empty.
            VideoView.IsVisible = !string.IsNullOrEmpty(Model.VideoUrl);
            VideoView.Url = Model.VideoUrl;

            if (ToolbarStarButton != null)
            {
                // StyleId, ClassId and StyleClass switch together between the filled and empty
                // variants, so the button's styling matches Starred.
                ToolbarStarButton.StyleId = Model.Starred ? "Filled Toolbar Star Button" : "Empty Toolbar Star Button";
                ToolbarStarButton.ClassId = Model.Starred ? "FilledToolbarStarButton" : "EmptyToolbarStarButton";
                ToolbarStarButton.StyleClass = new[] { Model.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton" };
            }
		}
	}
}
