/*
 * Collection cell for an announcement category, showing its image, escaped title and a star button
 * that toggles whether the category is starred. SetupUI builds a single Grid, and OnModelUpdated
 * fills it from a category Index. A tap sends the opposite of the current starred state through
 * StarsController and waits on the request through the loading layout. Only a successful response
 * flips the local Starred flag and the button style, so the model and the button stay in step with
 * the server's answer.
 */
using System;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;
using Xamarin.Forms;
using App.Platform.Forms.FSS;
using App.Platform.Extensions;
using App.Platform.Ioc;
using Member.Base.Views;
using Member.Base.Api.Controllers.Tags;
using Index = Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionAnnouncementCategoryCell))]
    public class CollectionAnnouncementCategoryCell : CollectionViewCell
    {
        protected LoadingStackLayout LoadingLayout { get; set; }

        protected Grid LayoutCell;

        protected Button StarButton { get; set; }

        protected Image AnnouncementImage;

        private EscapeTitleLabel _title;

        protected override void SetupUI()
        {
            base.SetupUI();

            // The command calls OnStarClicked with no parameter, so the handler reads the category
            // from Model.
            StarButton = new Button { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Command = new Command(OnStarClicked) };

            LoadingLayout = new LoadingStackLayout { Children = { StarButton } };
            LoadingLayout.SetStyleClass("CollectionAnnouncementCategoryCellLoadingLayout");

            LayoutCell = new Grid();
            LayoutCell.SetStyleClass("CollectionAnnouncementCategoryCellContent");

            AnnouncementImage = new Image();
            AnnouncementImage.SetStyleClass("CollectionAnnouncementCategoryCellImage");

            _title = new EscapeTitleLabel();

            // None of the children gets a row or column, so all three share cell 0,0 and are
            // layered in this order, with the loading layout and its star button on top.
            LayoutCell.Children.Add(AnnouncementImage);
            LayoutCell.Children.Add(_title);
            LayoutCell.Children.Add(LoadingLayout);

            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            // Any other model type leaves the title, image and star style unchanged.
            if (model is Index category)
            {
                _title.Text = category.Title;
                AnnouncementImage.SourceFromCache(category.LogoUrl, null, ImageResolution.Regular);
                StarButton?.SetStyleClass(category.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
            }
        }

        /// <summary>
        /// The request asks for the negation of the current Starred value, so starred becomes
        /// unstarred and the other way round.
        /// </summary>
        protected async void OnStarClicked()
        {
            if (Model is Index announcementCategory)
            {
                var controller = new StarsController();
                // The controller call is passed through LoadingLayout.WaitFor, and the response is
                // awaited from its result.
                var response = await LoadingLayout.WaitFor(controller.StarAnnouncementCategory(announcementCategory.Id, !announcementCategory.Starred));

                // On a non-success status nothing changes, so both Starred and the button style
                // keep their previous values.
                if (response.IsSuccessStatusCode)
                {
                    announcementCategory.Starred = !announcementCategory.Starred;
                    StarButton?.SetStyleClass(announcementCategory.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
                }
            }
        }
    }
}
