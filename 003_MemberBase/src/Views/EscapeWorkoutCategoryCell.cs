/*
 * Presents a workout category as a tappable, starrable cell. OnModelUpdated stores the model and
 * points the tap recognizer at the public Command, passing the model as parameter. When the model
 * is an Index, it also fills the title, background logo and star styling. StarButtonClick asks
 * StarsController to flip the star while the loading layout waits. The local flag and styles
 * change only on a successful response. OnModelUpdated relies on the recognizer added in SetupUI
 * being first in GestureRecognizers.
 */
using System.Windows.Input;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Serialize.WorkoutCategory;
using Brasalia.Core.Api.Models.Stats.Create;
using Member.Base.Pages.Services;
using Member.Base.Pages.Workouts;
using static Member.Base.Pages.Workouts.PreviewExercisesPage;
using Xamarin.Forms;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Ioc;

namespace Member.Base.Views
{
    [Provides(typeof(EscapeWorkoutCategoryCell))]
    public class EscapeWorkoutCategoryCell : EscapeCell
    {
        /// <summary>
        /// Read only inside OnModelUpdated, so it must be assigned before the model is set. Later
        /// changes reach the recognizer only on the next update.
        /// </summary>
        public ICommand Command;

        public object Model { get; set; }

        protected override void SetupUI()
        {
            base.SetupUI();
            // Starts with no command. OnModelUpdated fills in Command and CommandParameter.
            GestureRecognizers.Add(new TapGestureRecognizer());
        }

        protected override async void StarButtonClick()
        {
            if (Model is Index)
            {
                var workoutCategory = Model as Index;

                var result = await LoadingLayout.WaitFor(new StarsController().StarWorkoutCategory(workoutCategory.Id, !workoutCategory.Starred));
                // A failed request leaves the starred flag and styles untouched.
                if (result.IsSuccessStatusCode)
                {
                    workoutCategory.Starred = !workoutCategory.Starred;
                    UpdateStyles(workoutCategory);
                }
            }
        }

        public virtual void OnModelUpdated(object model)
        {
            Model = model;
            (GestureRecognizers[0] as TapGestureRecognizer).Command = Command;
            (GestureRecognizers[0] as TapGestureRecognizer).CommandParameter = Model;

            var workoutCategory = Model as Index;
            if(workoutCategory != null)
            {
                TitleLabel.Text = workoutCategory.Name;
                // With an empty logo URL the background image is not changed here, so it keeps
                // whatever source it had.
                if (!string.IsNullOrEmpty(workoutCategory.LogoUrl)) BackgroundImage.SourceFromCache(workoutCategory.LogoUrl);
                UpdateStyles(workoutCategory);
            }
        }

        protected void UpdateStyles(Index workoutCategory)
        {
            // Reset before appending, so "Starred" appears only while the category is starred.
            ClassId = "";
            if (workoutCategory.Starred) ClassId += "Starred";

            if (StarButton != null)
            {
                StarButton.StyleId = (workoutCategory.Starred) ? "Filled Star Button" : "Empty Star Button";
                StarButton.StyleClass = new[] { (workoutCategory.Starred) ? "EscapeCellStarredLoadingStackLayoutButton" : "EscapeCellLoadingStackLayoutButton" };
            }
        }
    }
}
