/*
 * Extends the Frame announcement row with a third and fourth grid row that show a star button,
 * trainer, duration and description. SetupUI reuses the parent layout and appends these views.
 * OnModelUpdated runs the parent update first and then fills the extra labels from the
 * announcement's tags and description. The announcement template selector uses this cell for view
 * models marked as expanded.
 */
using System.Linq;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.ViewModels;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Member.Base.Helpers;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    /// <summary>
    /// Inherits from the Frame CollectionAnnouncementCell in this namespace, not the base-layer
    /// one, so base.SetupUI has already built the grid, media, title, index and arrow.
    /// </summary>
    public class CollectionAnnouncementExpandCell : CollectionAnnouncementCell
    {
        Label _descriptionLabel;

        Label _trainerLabel;

        Label _duratonLabel;

        protected override void SetupUI()
        {
            base.SetupUI();
            LayoutCell.AddStyleClass(nameof(CollectionAnnouncementExpandCell) + "Content");

            _descriptionLabel = new Label();
            _descriptionLabel.SetStyleClass(nameof(CollectionAnnouncementCell) + "Description");
            _trainerLabel = new Label();
            _trainerLabel.SetStyleClass(nameof(CollectionAnnouncementCell) + "LTrainer");
            _duratonLabel = new Label();
            _duratonLabel.SetStyleClass(nameof(CollectionAnnouncementCell) + "Duration");
            // The star button runs StarButtonClick, the star toggle overridden in
            // CollectionAnnouncementCell. It sits inside LoadingLayout so the toggle's WaitFor has
            // a layout to show loading on.
            StarButton = new Button
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Command = new Command(StarButtonClick)
            };

            LoadingLayout = new LoadingStackLayout
            {
                Children =
                {
                    StarButton
                }
            };

            LoadingLayout.SetStyleClass(nameof(CollectionAnnouncementCell) + nameof(LoadingLayout));
            LayoutCell.Children.Add(LoadingLayout, 2, 2);
            // Trainer and duration are both placed at row 2, column 0, spanning two columns, so
            // they share one cell and their styles decide how they sit together.
            LayoutCell.Children.Add(_trainerLabel, 0, 2);
            LayoutCell.Children.Add(_duratonLabel, 0, 2);
            LayoutCell.Children.Add(_descriptionLabel, 0, 3);
            Grid.SetColumnSpan(_descriptionLabel, 3);
            Grid.SetColumnSpan(_trainerLabel, 2);
            Grid.SetColumnSpan(_duratonLabel, 2);
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);
            var announcement = model.GetModelFromObject<Index>();
            if (announcement != null)
            {
                // Tag category 3 supplies the trainer and category 7 (media durations, as in the
                // filters) the duration; only the first tag of each is used.
                var tag = TagsHelper.GetSpecificTagsByCategory(announcement.Tags, 3).FirstOrDefault();
                var duration = TagsHelper.GetSpecificTagsByCategory(announcement.Tags, 7).FirstOrDefault();
                _descriptionLabel.Text = announcement.Description;
                // A missing or empty trainer name clears the label instead of showing a bare "with
                // ".
                _trainerLabel.Text = !string.IsNullOrEmpty(tag?.Name) ? "with " + tag.Name : null;
                _duratonLabel.Text = duration?.Name;
            }
        }
    }
}
