/*
 * Customises the workout page for the TS1 style. It shows an uppercase title over the subtitle and
 * adds a star button that marks the workout as starred. Title and subtitle are filled first from
 * the intent and then overwritten from Model once the page loads.
 */
using System;
using Xamarin.Forms;
using App.Platform.Forms.Controls;
using Xamarin.Essentials;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.Workout;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Member.Base.Api;
using App.Platform.Forms.Pages;
using App.Platform.Utils;
using Member.Base.ViewModels.Cells;
using Member.Base.Api.Controllers.Tags;

namespace Member.Base.Pages.Workouts.TS1
{
    public class WorkoutPage : EscapeWorkoutPage
    {
        private Label WorkoutTitle { get; set; }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            WorkoutTitle = new Label();
            WorkoutTitle.SetStyleClass("WorkoutTitle");

            // Clears the labels the base layout put here and keeps only the title and subtitle.
            LabelsLayout.Children.Clear();
            LabelsLayout.Children.Add(WorkoutTitle);
            LabelsLayout.Children.Add(SubtitleLabel);

            VideoViewStackLayout.Margin = new Thickness(0, 1, 0, 0);
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // With no intent the page title stays as it was, while the labels below are set to
            // null.
            if(Intent != null)
                Title = $"{Localization.WorkoutPage.FinishedIn.ToUpper()} {Intent?.TotalTimeInMins}";

            WorkoutTitle.Text = Intent?.Title?.ToUpper();
            SubtitleLabel.Text = Intent?.TotalTimeInMinsTimeString;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            WorkoutTitle.Text = Model.Title?.ToUpper();
            SubtitleLabel.Text = Model.TotalTimeInMinsTimeString;

            UpdateToolbar();
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            // A new button is assigned to ToolbarStarButton here, after base.SetupToolbar.
            ToolbarStarButton = new Button
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Command = new Command(ToggleStar)
            };

            ToolbarElements.Add(ToolbarStarButton);
        }

        protected void UpdateToolbar()
        {
            // Returns without doing anything if SetupToolbar has not yet created the button.
            if (ToolbarStarButton != null)
            {
                ToolbarStarButton.StyleClass = new[] { Model.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton" };
            }
        }

        private async void ToggleStar(object x)
        {
            // The local flag is flipped before the server call is awaited. If StarWorkout throws,
            // the flag stays flipped and UpdateToolbar is not reached.
            Model.Starred = !Model.Starred;
            await new StarsController().StarWorkout(Model.Id, Model.Starred);
            UpdateToolbar();
        }
    }
}
