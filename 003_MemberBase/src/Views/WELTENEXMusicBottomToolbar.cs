/*
 * Extends the announcements toolbar with a Music filter and makes the four filters mutually
 * exclusive. Each button's command toggles its own flag, clears the other three, refreshes the
 * styles and calls Reload. Tapping the filter that is already active turns it off, which leaves no
 * filter on.
 */
using System;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class WELTENEXMusicBottomToolbar : WELTENEXAnnouncementsBottomToolbar
    {
        public Button MusicButton { get; set; }
        public bool ShowMusic { get; set; }

        public WELTENEXMusicBottomToolbar() : base()
        {
            MusicButton = new Button
            {
                ClassId = "Music"
            };

            DownloadedButton.Command = new Command(() =>
            {
                ShowDownloaded = !ShowDownloaded;
                ShowFresh = false;
                ShowMusic = false;
                ShowStarred = false;

                UpdateStyles();

                Reload();
            });

            FreshButton.Command = new Command(() =>
            {
                ShowDownloaded = false;
                ShowFresh = !ShowFresh;
                ShowMusic = false;
                ShowStarred = false;

                UpdateStyles();

                Reload();
            });

            MusicButton.Command = new Command(() =>
            {
                ShowDownloaded = false;
                ShowFresh = false;
                ShowMusic = !ShowMusic;
                ShowStarred = false;

                UpdateStyles();

                Reload();
            });

            StarredButton.Command = new Command(() =>
            {
                ShowDownloaded = false;
                ShowFresh = false;
                ShowMusic = false;
                ShowStarred = !ShowStarred;
                
                UpdateStyles();

                Reload();
            });

            // Clearing replaces the base toolbar's arrangement. With proportional positions, each
            // 30x30 button is placed at a fraction of the free width, so 0 is flush left and 1
            // flush right, and all of them are centered vertically.
            Children.Clear();

            Children.Add(FreshButton,
                new Rectangle(0, .5, 30, 30), // Left 1/4
                AbsoluteLayoutFlags.PositionProportional);

            Children.Add(DownloadedButton,
                new Rectangle(.33, .5, 30, 30), // Left 2/4
                AbsoluteLayoutFlags.PositionProportional);

            Children.Add(MusicButton,
                new Rectangle(.66, .5, 30, 30), // Left 3/4
                AbsoluteLayoutFlags.PositionProportional);

            Children.Add(StarredButton,
                new Rectangle(1, .5, 30, 30), // Left 4/4
                AbsoluteLayoutFlags.PositionProportional);
        }

        public override void UpdateStyles()
        {
            base.UpdateStyles();

            // Any " Selected" suffix is removed first so that repeated calls don't stack it.
            // "Music" becomes "Music Selected" while ShowMusic is true and returns to "Music" when
            // it is false.
            MusicButton.ClassId = MusicButton.ClassId.Replace(" Selected", "") + ((ShowMusic) ? " Selected" : "");
        }
    }
}
