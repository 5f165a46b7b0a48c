/*
 * Shows one announcement as a tile with a gray caption strip at the bottom and the star button
 * hidden. It replaces the base layout, so the caption label takes the place of the base title
 * label. The background image is inset by one unit on each side. Tapping navigates to the
 * announcement page for the current Model, and OnModelUpdated binds the name, thumbnail and
 * starred state.
 */
using System;
using System.Windows;

using App.Platform.Forms.Controls;
using Member.Base.Pages.Announcement;

using App.Platform.Commands;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;

using Brasalia.Core.Api.Models.Serialize.Announcement;
using Brasalia.Core.Api.Models.Serialize.Club;

using Xamarin.Forms;

using App.Platform.Extensions;
using Index = Brasalia.Core.Api.Models.Serialize.Announcement.Index;

namespace Member.Base.Views
{
    [Provides(typeof(EscapeAnnouncementCollectionViewCell))]
    public class EscapeAnnouncementCollectionViewCell : EscapeCell
    {
        public Object Model { get; set; }
        public override bool BackgroundImagePadding { get { return true; } }
        public Label GrayTitleLabel { get; set; }

        protected override void SetupUI()
        {
            base.SetupUI();

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new AsyncCommand(async () =>
                {
                    await Resolver.Resolve<INavigationService>().NavigateToAsync<Index, AnnouncementPage>(Model as Index, true);
                })
            };
            GestureRecognizers.Add(tapGestureRecognizer);

            // Created here because SetupUI runs in the base constructor, before
            // AddChildrenAndLayout adds the label on the first valid size.
            GrayTitleLabel = new Label { ClassId = "GrayTitle" };

            StarButton.IsVisible = false;
        }

        protected override void AddChildrenAndLayout(double width, double height)
        {
            // With padding on, a 100 by 100 tile puts the image at (1, 1), sized 98 by 98.
            Children.Add(BackgroundImage,
                new Rectangle(BackgroundImagePadding ? 1 : 0, BackgroundImagePadding ? 1 : 0,
                    width - (BackgroundImagePadding ? 2 : 0), height - (BackgroundImagePadding ? 2 : 0)));

            // The caption band is the bottom 50 units; the base TitleLabel is not added in this
            // layout.
            Children.Add(GrayTitleLabel, new Rectangle(0, height - 50, width, 50));

            Children.Add(CornerImage, new Rectangle((width - 20), 0, 21, 21));
            Children.Add(LoadingLayout, new Rectangle((width - 43), 0, 43, 43));
        }

        public virtual void OnModelUpdated(Object model)
        {
            Model = model;
            (GestureRecognizers[0] as TapGestureRecognizer).CommandParameter = Model;

            if (Model is Index)
            {
                Index announcement = Model as Index;
                // The two leading spaces indent the name inside the gray band.
                GrayTitleLabel.Text = "  " + announcement.Name;

                if (!String.IsNullOrEmpty(announcement.ThumbnailUrl))
                    BackgroundImage.SourceFromCache(announcement.ThumbnailUrl, resolution: ImageResolution.high);

                UpdateStyles(announcement);
            }
        }

        /// <summary>
        /// Sets only the star button's StyleId, not its StyleClass.
        /// </summary>
        protected void UpdateStyles(Index announcement)
        {
            ClassId = "";
            if (announcement.Starred)
                ClassId += "Starred";

            if (StarButton != null)
            {
                StarButton.StyleId = announcement.Starred ? "Filled Star Button" : "Empty Star Button";
            }
        }
    }
}
