/*
 * Builds an announcement tile: a grid with the title label layered over the image, filled from an
 * announcement Index whenever the model changes. UpdateStyles switches the star button's style
 * class between starred and unstarred. SetupUI never creates StarButton, so the star styling and
 * StarButtonClick take effect only in derived classes that supply a button.
 */
using System;
using App.Platform.Api;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Xamarin.Forms;
using Index = Brasalia.Core.Api.Models.Serialize.Announcement.Index;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionAnnouncementCell))]
    public class CollectionAnnouncementCell : App.Platform.Forms.CollectionViewCell
    {
        protected Grid LayoutCell;
        protected Label Title;
        protected Image AnnouncementImage { get; set; }
        protected LoadingStackLayout LoadingLayout { get; set; }
        protected Button StarButton { get; set; }
        
        protected override void SetupUI()
        {
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass("CollectionAnnouncementCellContent");

            Title = new Label()
            {
                Padding = new Thickness(10,0,0,0),
            };
            Title.SetStyleClass("CollectionAnnouncementCellTitle");
            
            AnnouncementImage = new Image();
            AnnouncementImage.SetStyleClass("CollectionAnnouncementCellImage");
            
            // Neither child is given a row or column, so both share the grid's single cell and the
            // title is drawn on top of the image.
            LayoutCell.Children.Add(AnnouncementImage);
            LayoutCell.Children.Add(Title);

            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            // Models of any other type leave the previous title and image in place.
            if (model is Index announcement)
            {
                Title.Text = announcement.Name;
                // The thumbnail is requested at large resolution, with null passed as the second
                // argument.
                AnnouncementImage.SourceFromCache(announcement.ThumbnailUrl, null, ImageResolution.Large);
            }
        }

        /// <summary>
        /// Empty by default; overriding classes supply the star action.
        /// </summary>
        protected virtual void StarButtonClick(){}
        
        protected void UpdateStyles(Index announcement)
        {
            var starButton = StarButton;
            // Without a star button there is nothing to style, so the call does nothing.
            if (starButton == null)
            {
                return;
            }
            
            starButton.SetStyleClass(announcement.Starred
                ? "CollectionViewButtonStarred"
                : "CollectionViewButtonUnStarred");
        }
    }
}
