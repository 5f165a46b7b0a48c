/*
 * Shows one announcement: a video view and an image share the first grid row, with a separator and
 * a scrolling text area below. LoadPageAsync fetches the full announcement for the intent's Id
 * into Model. OnPageLoaded then copies Model into the labels and into either the video or the
 * image, depending on its kind. While loading or after a failure, the bottom layout holds the
 * activity indicator or the failure view instead of the text. An optional toolbar star button
 * toggles the starred state on the server and then re-applies the model to refresh its style.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Common;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using App.Platform.Services;
using App.Platform.Services.DatabaseService;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Announcements.Show;
using Member.Base.Views.BottomToolbars;
using Xamarin.Forms;

namespace Member.Base.Pages.Announcement
{
    [Provides(typeof(AnnouncementPage))]
    public class AnnouncementPage : AsyncContentPageWithIntent<Brasalia.Core.Api.Models.Serialize.Announcement.Index>
    {
        /// <summary>
        /// Static switches shared by every instance; AnnouncementsPage also reads both to decide
        /// whether document previews get star and opened-state actions.
        /// </summary>
        public static Boolean ShouldShowStarButtonInToolbar = false;
        public static Boolean ShouldShowReadFilterInToolbar = false;
        public Label TitleLabel { get; set; }
        public Label SubtitleLabel { get; set; }
        public Label DescriptionLabel { get; set; }
        public LoadingStackLayout ToolbarStarButtonLoadingStackLayout { get; set; }
        public SmartVideoView VideoView { get; set; }
        public StackLayout BottomLayout { get; set; }
        public ScrollView BottomScrollView { get; set; }
        public BoxView Separator { get; set; }
        public Image AnnouncementImage { get; set; }
        protected Grid PageLayout { get; set; }
        /// <summary>
        /// Null until a successful LoadPageAsync; OnPageLoaded, ToggleStarred and
        /// OnShowPreviewImage all read it.
        /// </summary>
        protected Show Model { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            this.AnnouncementImage = new Image();
            this.AnnouncementImage.SetStyleClass("AnnouncementImage");
            // Tapping the image opens the announcement's content URL in a full-screen modal page.
            this.AnnouncementImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new AsyncCommand(this.OnShowPreviewImage) });
            this.VideoView = new SmartVideoView { IsLoopEnabled = true };
            this.Separator = new BoxView();
            this.Separator.SetStyleClass("HorizontalLine");
            this.TitleLabel = new Label();
            this.TitleLabel.SetStyleClass("StackLayoutLabelTitleLabel");
            this.SubtitleLabel = new Label();
            this.SubtitleLabel.SetStyleClass("StackLayoutLabelSubtitleLabel");
            this.DescriptionLabel = new Label();
            this.DescriptionLabel.SetStyleClass("StackLayoutLabelDescriptionLabel");
            this.BottomLayout = new StackLayout();
            this.BottomLayout.SetStyleClass("StackLayoutStackLayoutText");
            this.BottomScrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };
        }

        protected override void SetupLayout()
        {
            this.PageLayout = new Grid();
            this.PageLayout.SetStyleClass("PageLayout");
            // The video view and the image are both placed at row 0, column 0, so they overlap;
            // OnPageLoaded fills only the one that matches the announcement's kind.
            this.PageLayout.Children.Add(this.VideoView);
            this.PageLayout.Children.Add(this.AnnouncementImage);
            this.PageLayout.Children.Add(this.Separator, 0, 1);
            this.PageLayout.Children.Add(this.BottomScrollView, 0, 2);
            this.Content = this.PageLayout;
        }

        protected override void SetupLoadedLayout()
        {
            // Cleared first because the loading and failed layouts put the indicator or failure
            // view into this same BottomLayout.
            this.BottomLayout.Children.Clear();
            this.BottomLayout.Children.Add(new StackLayout
            {
                Children =
                {
                    this.TitleLabel,
                    this.SubtitleLabel
                }
            });
            this.BottomLayout.Children.Add(new StackLayout
            {
                Children =
                {
                    this.DescriptionLabel
                }
            });
            this.BottomScrollView.Content = this.BottomLayout;
        }

        protected override async Task LoadPageAsync()
        {
            // A failed response is raised as an error so that the page shows its failed layout
            // instead of reaching OnPageLoaded without a Model.
            Response response = await new AnnouncementsController().ShowAsync(this.Intent.Id);

            if (response.IsSuccessStatusCode)
            {
                this.Model = response.Announcement;
            }
            else
            {
                throw new InvalidOperationException("The announcement could not be loaded.");
            }
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // The star button is null unless it was set, for example by SetupToolbar when
            // ShouldShowStarButtonInToolbar is true.
            if (this.ToolbarStarButton != null)
            {
                // A starred announcement gets the filled style and an unstarred one the empty
                // style.
                this.ToolbarStarButton.StyleClass = new[] { this.Model.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton" };
            }

            this.TitleLabel.Text = this.Model.Name;
            this.SubtitleLabel.Text = this.Model.SubTitle;
            this.DescriptionLabel.Text = this.Model.Description;
            // Kinds other than Video and Image leave both media views unset, so only the text is
            // filled in.
            if (this.Model.Kind == Show.KindEnum.Video)
            {
                this.VideoView.ThumbnailUrl = this.Model.ThumbnailUrl;
                this.VideoView.Url = this.Model.ContentUrl;
            }
            else if (this.Model.Kind == Show.KindEnum.Image)
            {
                this.AnnouncementImage.IsVisible = true;
                this.AnnouncementImage.SourceFromCache(this.Model.ContentUrl);
            }
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            if (ShouldShowStarButtonInToolbar)
            {
                this.ToolbarStarButtonLoadingStackLayout = new LoadingStackLayout();
                // The command runs ToggleStarred through the loading layout that wraps the button.
                this.ToolbarStarButton = new Button
                {
                    Command = new AsyncCommand(
                        () => this.ToolbarStarButtonLoadingStackLayout.WaitFor(this.ToggleStarred()))
                };
                this.ToolbarStarButtonLoadingStackLayout.Children.Add(this.ToolbarStarButton);
                // Inserted at index 0 so it comes before the base toolbar elements; when the read
                // filter is shown too, that button is inserted at 0 afterwards and ends up in
                // front of the star.
                this.ToolbarElements.Insert(0, this.ToolbarStarButtonLoadingStackLayout);
            }

            if (ShouldShowReadFilterInToolbar)
            {
                var readButton = new Button { StyleClass = new[] { "ReadFilterReadButton" } };
                this.ToolbarElements.Insert(0, readButton);
            }

        }

        protected override void SetupLoadingLayout()
        {
            this.BottomLayout.Children.Clear();
            this.BottomLayout.Children.Add(this.ActivityIndicator);
        }

        protected override void SetupFailedLayout()
        {
            this.BottomLayout.Children.Clear();
            this.BottomLayout.Children.Add(this.PageLoadFailedView);
        }

        private async Task ToggleStarred()
        {
            // Sends the opposite of the current Starred value; the local flag flips only on a
            // successful response, so a failed call leaves the button style unchanged.
            Member.Base.Api.Models.Stars.Touch.Response response = await new StarsController().StarAnnouncement(this.Model.Id, !this.Model.Starred);

            if (response.IsSuccessStatusCode)
            {
                this.Model.Starred = !this.Model.Starred;
                // Re-runs OnPageLoaded to restyle the star button; this also rewrites the labels
                // and reassigns the media sources.
                this.OnPageLoaded();
            }
        }

        private Task OnShowPreviewImage()
        {
            return this.NavigationService.PushModalAsync<object, FullScreenImagePage>(this.Model.ContentUrl);
        }
    }
}
