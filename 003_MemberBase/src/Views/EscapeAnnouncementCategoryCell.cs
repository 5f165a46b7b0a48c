/*
 * Shows one announcement category as a tappable tile with a star toggle, built on the base tile
 * layout. Tapping navigates to the category page for the current Model. The star button sends the
 * opposite starred state to the server and, on success, flips the local flag and restyles.
 * OnModelUpdated binds a new model into the title, image and styles. UpdateStyles keeps ClassId
 * and the star button's style in step with the starred flag.
 */
using System;

using App.Platform.Forms.Controls;
using Member.Base.Pages.Announcement;

using App.Platform.Commands;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;

using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;
using Brasalia.Core.Api.Models.Serialize.Club;

using Xamarin.Forms;

using App.Platform.Extensions;
using Index = Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index;

namespace Member.Base.Views
{
    [Provides(typeof(EscapeAnnouncementCategoryCell))]
    public class EscapeAnnouncementCategoryCell : EscapeCell
    {
        public Object Model { get; set; }

        protected override void SetupUI()
        {
            base.SetupUI();

            // This runs inside the base constructor. The command reads Model when tapped, not when
            // built, so it follows later OnModelUpdated calls.
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new AsyncCommand(async () =>
                {
                    await Resolver.Resolve<INavigationService>().NavigateToAsync<Index, AnnouncementCategoryPage>(Model as Index, true);
                })
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected override async void StarButtonClick()
        {
            if (Model is Index)
            {
                Index announcementCategory = Model as Index;
                var starsController = new Api.Controllers.Tags.StarsController();
                // The request sends the negated flag. The local flag flips only after a success
                // status, so a failed call leaves the tile unchanged.
                var response = await LoadingLayout.WaitFor(
                    starsController.StarAnnouncementCategory(announcementCategory.Id, !announcementCategory.Starred)
                );
                if (response.IsSuccessStatusCode)
                {
                    announcementCategory.Starred = !announcementCategory.Starred;
                    UpdateStyles(announcementCategory);
                }
            }
        }

        public virtual void OnModelUpdated(Object model)
        {
            // Relies on the tap recognizer added in SetupUI being the first one. A model that is
            // not an Index is stored but leaves the earlier title, image and styles in place. An
            // empty LogoUrl likewise keeps the previous image.
            Model = model;
            (GestureRecognizers[0] as TapGestureRecognizer).CommandParameter = Model;

            if (Model is Index)
            {
                Index announcementCategory = Model as Index;
                TitleLabel.Text = announcementCategory.Title;

                if (!String.IsNullOrEmpty(announcementCategory.LogoUrl))
                    BackgroundImage.SourceFromCache(announcementCategory.LogoUrl, resolution: ImageResolution.high);

                UpdateStyles(announcementCategory);
            }
        }

        protected void UpdateStyles(Index announcementCategory)
        {
            // ClassId ends up as either "" or "Starred".
            ClassId = "";
            if (announcementCategory.Starred)
                ClassId += "Starred";

            if (StarButton != null)
            {
                StarButton.StyleId = announcementCategory.Starred ? "Filled Star Button" : "Empty Star Button";
                StarButton.StyleClass = new string[] { announcementCategory.Starred ? "EscapeCellStarredLoadingStackLayoutButton" : "EscapeCellLoadingStackLayoutButton" };
            }
        }
    }
}
