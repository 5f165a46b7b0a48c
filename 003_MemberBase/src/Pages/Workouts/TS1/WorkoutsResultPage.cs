/*
 * Reuses the workout list for search results, with a fixed "Search Result" header and a search
 * button that does nothing.
 */
using App.Platform.Forms.Pages;
using App.Platform.Utils;
using Member.Base.Api.Models.Serialize.Workout;
using Xamarin.Forms;
using App.Platform.Forms.Helpers;

namespace Member.Base.Pages.Workouts.TS1
{
    public class WorkoutsResultPage : WorkoutsPage
    {
        protected override void SetupListViewHeader()
        {
            var layout = new Label { Padding = new Thickness(15), Text = $"Search Result" };
            layout.SetStyleClass("CategoryText");
            CollectionList.Header = layout;
        }

        /// <summary>
        /// Overridden to return at once, so pressing search here takes no action.
        /// </summary>
        protected override void OnSearchButtonPressed()
        {
            return;
        }
    }
}
