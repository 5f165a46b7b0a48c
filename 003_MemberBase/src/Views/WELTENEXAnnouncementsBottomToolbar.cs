/*
 * A bottom toolbar of three filter buttons (fresh, downloaded, starred) that keep at most one flag
 * set through their commands. Each button flips its own flag, clears the other two, restyles all
 * three and then calls Reload. Tapping the selected button again turns it off and leaves no filter
 * on.
 */
using System;
using Xamarin.Forms;

namespace Member.Base.Views
{
	public class WELTENEXAnnouncementsBottomToolbar : AbsoluteLayout
	{
        public Button DownloadedButton { get; set; }
        public Button FreshButton { get; set; }
        public Button StarredButton { get; set; }
        
        public bool ShowDownloaded { get; set; } 
        public bool ShowFresh { get; set; } 
        public bool ShowStarred { get; set; }
        /// <summary>
        /// Starts as a no-op so the commands can call it without a null check.
        /// </summary>
        public Action Reload = () => {};

        public WELTENEXAnnouncementsBottomToolbar()
        {
            DownloadedButton = new Button
            {
                ClassId = "Downloaded"
            };
            FreshButton = new Button
            {
                ClassId = "Fresh"
            };
            StarredButton = new Button
            {
                ClassId = "Starred"
            };
            
            DownloadedButton.Command = new Command(() =>
            {
                ShowDownloaded = !ShowDownloaded;
                ShowFresh = false;
                ShowStarred = false;
                UpdateStyles();
                Reload();
            });
            FreshButton.Command = new Command(() =>
            {
                ShowDownloaded = false;
                ShowFresh = !ShowFresh;
                ShowStarred = false;
                UpdateStyles();
                Reload();
            });
            StarredButton.Command = new Command(() =>
            {
                ShowDownloaded = false;
                ShowFresh = false;
                ShowStarred = !ShowStarred;
                UpdateStyles();
                Reload();
            });
            
            ClassId = "WELTENEXToolbar";
            Padding = new Thickness(10, 2, 10, 0);
            // Positions are proportional: x of 0, .5 and 1 place the buttons left, center and
            // right, and y of .5 centers them vertically. Their 30 by 30 size stays absolute.
            Children.Add(FreshButton, new Rectangle(0, .5, 30, 30), AbsoluteLayoutFlags.PositionProportional);
            Children.Add(DownloadedButton, new Rectangle(.5, .5, 30, 30), AbsoluteLayoutFlags.PositionProportional);
            Children.Add(StarredButton, new Rectangle(1, .5, 30, 30), AbsoluteLayoutFlags.PositionProportional);
        }

        public virtual void UpdateStyles()
        {
            // The " Selected" suffix is stripped before it is re-added, so repeated calls never
            // stack it. For example, "Fresh Selected" becomes "Fresh", and gets " Selected" back
            // only if ShowFresh is true.
            DownloadedButton.ClassId = DownloadedButton.ClassId.Replace(" Selected", "") + (ShowDownloaded ? " Selected" : "");
            FreshButton.ClassId = FreshButton.ClassId.Replace(" Selected", "") + (ShowFresh ? " Selected" : "");
            StarredButton.ClassId = StarredButton.ClassId.Replace(" Selected", "") + (ShowStarred ? " Selected" : "");
        }
    }
}
