/*
 * Builds a popup form with three text entries for sets, reps and weight, plus close and submit
 * buttons. Each entry's Text is bound by path to the Sets, Reps or Weight name, resolved against
 * the binding context the entries inherit. Submit closes the popup with an Ok result only when at
 * least one of the three property values holds non-whitespace text. The values are not parsed or
 * checked as numbers here.
 */
using App.Platform.Forms.Controls;
using App.Platform.Forms.Effects;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Popups;
using Xamarin.Forms;

namespace Member.Base.Popups
{
    public class ExerciseLogPopup : BasePopup
    {
        public string Sets { get; set; }
        public string Reps { get; set; }
        public string Weight { get; set; }
        
        public ExerciseLogPopup() : base(true)
        {
            // Fixes the first and third base grid columns at 50 units each. The indexes assume the
            // layout made by base(true) has at least three column definitions.
            ColumnDefinitions[0].Width = 50;
            ColumnDefinitions[2].Width = 50;
            
            var grid = new Grid();
            grid.SetStyleClass("ExerciseLogPopupLayout");

            var titleLabel = new Label
            {
                Text = "New Exercise Log",
            };
            titleLabel.SetStyleClass("ExerciseLogPopupTitle");

            var setsLabel = new Label
            {
                Text = "Sets:",
            };
            setsLabel.SetStyleClass("ExerciseLogPopupText");
            
            var repsLabel = new Label
            {
                Text = "Reps:",
            };
            repsLabel.SetStyleClass("ExerciseLogPopupText");
            
            var weightLabel = new Label
            {
                Text = "Weight:",
            };
            weightLabel.SetStyleClass("ExerciseLogPopupText");

            var kglabel = new Label
            {
                Text = "kg",
            };
            kglabel.SetStyleClass("ExerciseLogPopupKg");

            var setsEntry = new ExtendedEntry();
            setsEntry.SetStyleClass("ExerciseLogPopupEntry");
            setsEntry.SetBinding(Entry.TextProperty, nameof(Sets));
            
            var repsEntry = new ExtendedEntry();
            repsEntry.SetStyleClass("ExerciseLogPopupEntry");
            repsEntry.SetBinding(Entry.TextProperty, nameof(Reps));
            
            var weightEntry = new ExtendedEntry();
            weightEntry.SetStyleClass("ExerciseLogPopupEntry");
            weightEntry.SetBinding(Entry.TextProperty, nameof(Weight));

            var closeButton = new Button();
            closeButton.SetStyleClass("CloseButton");
            closeButton.Command = new Command(Close);

            var submitButton = new Button
            {
                CornerRadius = 20,
                Command = new Command(OnSubmit),
                Text = "Submit",
            };
            submitButton.SetStyleClass("SubmitButton");

            // With no position given, the sets label lands in column 0, row 0. Each entry sits in
            // column 1 of the same row as its label.
            grid.Children.Add(setsLabel);
            grid.Children.Add(setsEntry, 1, 0);
            
            grid.Children.Add(repsLabel, 0, 1);
            grid.Children.Add(repsEntry, 1, 1);
            
            grid.Children.Add(weightLabel, 0, 2);
            grid.Children.Add(weightEntry, 1, 2);
            // The kg label shares cell (1, 2) with the weight entry, so the two overlap and the
            // style class decides where the label shows inside that cell.
            grid.Children.Add(kglabel, 1, 2);
            
            ContentLayout.Add(closeButton);
            ContentLayout.Add(titleLabel);
            ContentLayout.Add(grid);
            ContentLayout.Add(submitButton);
            
            Content.Effects.Add(new BorderEffect{BorderRadius = 5});
        }

        private void OnSubmit()
        {
            // For example, Reps "10" with Sets and Weight blank closes with Ok. If all three are
            // blank or whitespace, the popup stays open with no message.
            if (!string.IsNullOrWhiteSpace(Sets) || !string.IsNullOrWhiteSpace(Reps) || !string.IsNullOrWhiteSpace(Weight))
                Close(PopupResult.Ok);
        }
    }
}
