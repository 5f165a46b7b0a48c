/*
 * Lays out an announcement row and keeps it in step with its model and star state. SetupUI stacks
 * a video view and an image in the first row, then puts an index label, the title and an expand
 * arrow in the second row. OnModelUpdated hides the index for view models whose Index is -1, then
 * shows either the video or the image, depending on whether the announcement has a source URL.
 * StarButtonClick sends the toggled star flag to the server and flips the local flag only when the
 * response succeeds, restyling afterwards.
 */
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.ViewModels;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Member.Base.Api.Controllers.Tags;
using Member.Frame.ViewModels.Cells;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    [Provides(typeof(Member.Base.Cells.CollectionCells.CollectionAnnouncementCell))]
    public class CollectionAnnouncementCell : Member.Base.Cells.CollectionCells.CollectionAnnouncementCell
    {
        SmartVideoView _videoView;

        ExtendedLabel _indexLabel;

        protected override void SetupUI()
        {
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass(nameof(CollectionAnnouncementCell) + "Content");
            _videoView = new SmartVideoView();
            AnnouncementImage = new Image();
            AnnouncementImage.SetStyleClass(nameof(CollectionAnnouncementCell) + nameof(Image));
            Title = new Label();
            Title.SetStyleClass(nameof(CollectionAnnouncementCell) + nameof(Title));
            _indexLabel = new ExtendedLabel
            {
                Padding = new Thickness(15, 0)
            };
            _indexLabel.SetStyleClass(nameof(CollectionAnnouncementCell) + "Index");
            var arrowButton = new ImageButton();
            arrowButton.SetStyleClass(nameof(CollectionAnnouncementCell) + "Arrow");
            // The arrow expands or collapses the row through its view model's command.
            arrowButton.SetBinding(ImageButton.CommandProperty, nameof(AnnouncementViewModel.ExpandCommand));
            // Binding to "." passes the cell's whole binding context, the view model, to the
            // command as its parameter.
            arrowButton.SetBinding(ImageButton.CommandParameterProperty, ".");

            // The video view and the image share the top-left cell, and OnModelUpdated makes only
            // one of them visible.
            LayoutCell.Children.Add(_videoView);
            LayoutCell.Children.Add(AnnouncementImage);
            LayoutCell.Children.Add(_indexLabel, 0, 1);
            LayoutCell.Children.Add(Title, 1, 1);
            LayoutCell.Children.Add(arrowButton, 2, 1);

            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            if (model is AnnouncementViewModel blockModelWithIndex)
            {
                // An Index of -1 hides the number and pulls the title 55 units left into the space
                // the index column would take.
                if (blockModelWithIndex.Index == -1)
                {
                    _indexLabel.IsVisible = false;
                    Title.Margin = new Thickness(-55, 0, 0, 0);
                }
            }

            // When no announcement Index can be obtained from the model, the title, media and
            // styles are left unchanged.
            var announcement = model.GetModelFromObject<Index>();
            if (announcement != null)
            {
                Title.Text = announcement.Name;

                // A null or empty SourceUrl selects image mode; any non-empty value is handed to
                // the video view instead.
                if (string.IsNullOrEmpty(announcement.SourceUrl))
                {
                    _videoView.IsVisible = false;
                    AnnouncementImage.IsVisible = true;
                    AnnouncementImage.SourceFromCache(announcement.AnnouncementImageUrl);
                }
                else
                {
                    _videoView.IsVisible = true;
                    AnnouncementImage.IsVisible = false;
                    _videoView.Url = announcement.SourceUrl;
                }

                UpdateStyles(announcement);
            }
        }

        protected async override void StarButtonClick()
        {
            var announcement = Model.GetModelFromObject<Index>();

            if (announcement != null)
            {
                // The request asks for the opposite of the current flag, and LoadingLayout.WaitFor
                // wraps the call while it runs.
                var response = await LoadingLayout.WaitFor(new StarsController().StarAnnouncement(announcement.Id, !announcement.Starred));
                if (response.IsSuccessStatusCode)
                {
                    // The local flag is toggled only after a success status, so a failed request
                    // leaves the star and its styles as they were.
                    announcement.Starred = !announcement.Starred;
                    UpdateStyles(announcement);
                }
            }
        }
    }
}
