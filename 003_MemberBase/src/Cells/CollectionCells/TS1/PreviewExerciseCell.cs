/*
 * Shows a preview of one exercise in a workout: its image, an optional section title, the name,
 * and a line of figures that depend on the exercise kind. An expand indicator runs the bound
 * expand command when tapped. The collapsed cell builds this grid, and the expanded subclass
 * reuses it, flips the indicator, switches the grid style and adds a fourth row with a subtitle
 * and description bound to the model. OnModelUpdated expects a PreviewExerciseViewModel wrapping a
 * Show and builds the figures line from the exercise kind.
 */
using System;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using Member.Base.Api.Models.Serialize.Excercise;
using Member.Base.ViewModels.Cells;
using Xamarin.Forms;
using App.Platform.Ioc;
using App.Platform.Extensions;
using Member.Base.Headers;
using Member.Base.Views;

namespace Member.Base.Cells.CollectionCells.TS1
{
    public class CollectionPreviewExerciseCell : Member.Base.Cells.CollectionCells.CollectionPreviewExerciseCell
    {
        protected Image ExerciseImage;
        protected Label NameLabel;
        protected ShowExpandView ExpandIndicator;
        protected Label KindLabels;
        protected Grid RootLayout;
        protected CollectionTextHeader SectionTitle;

        public CollectionPreviewExerciseCell(Localization localization) : base(localization) { }

        protected override void SetupUI()
        {
            SectionTitle = new CollectionTextHeader();
            // The title text binds to SectionTitle on the binding context, while OnModelUpdated
            // separately hides the header when that title is empty.
            SectionTitle.Label.SetBinding(Label.TextProperty, nameof(PreviewExerciseViewModel.SectionTitle));
            NameLabel = new Label();
            NameLabel.SetStyleClass("CollectionPreviewExerciseCellNameLabel");
            ExerciseImage = new Image();
            ExerciseImage.SetStyleClass("CollectionPreviewExerciseCellImage");
            KindLabels = new Label();
            KindLabels.SetStyleClass("KindLabels");
            var name = new TapGestureRecognizer();
            name.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PreviewExerciseViewModel.ExpandCommand));
            // The "." path passes the whole binding context as the command parameter.
            name.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            ExpandIndicator = new ShowExpandView(false);
            ExpandIndicator.GestureRecognizers.Add(name);
            // Both header children sit in the first cell of this grid.
            var headerLayout = new Grid
            {
                Children =
                {
                    KindLabels,
                    ExpandIndicator
                }
            };
            headerLayout.SetStyleClass("HeaderView");
            RootLayout = new Grid();
            RootLayout.SetStyleClass("CollectionPreviewExerciseCellGrid");
            RootLayout.Children.Add(ExerciseImage);
            RootLayout.Children.Add(SectionTitle);
            // The rows hold the image and section title in row 0, the name in row 1 and the
            // figures header in row 2; the expanded cell adds row 3.
            RootLayout.Children.Add(NameLabel, 0, 1);
            RootLayout.Children.Add(headerLayout, 0, 2);
            Content = RootLayout;
        }

        protected override void OnModelUpdated(object model)
        {
            if (model is PreviewExerciseViewModel viewModel)
            {
                SectionTitle.IsVisible = !string.IsNullOrEmpty(viewModel.SectionTitle);
                var workoutExercise = viewModel.Model as Show;
                // A view model that does not wrap a Show returns after only the section title
                // visibility is set, leaving the name, image and figures from the previous model.
                if (workoutExercise == null) return;
                NameLabel.Text = workoutExercise.Name;
                ExerciseImage.SourceFromCache(workoutExercise.ThumbnailUrl, resolution: ImageResolution.Normal);
                var labelString = string.Empty;
                switch (workoutExercise.Kind)
                {
                    case Show.KindEnum.Time:
                        {
                            // Seconds are shown as minutes and seconds, so a work time of 95
                            // becomes "01:35".
                            labelString += CombineValues(Localization.PreviewExercisesPage.WorkTime, TimeSpan.FromSeconds(workoutExercise.Work).ToString("mm\\:ss", Localization.Culture));
                            // A Kcals value that is zero or missing passes an empty value to
                            // CombineValues instead of "0".
                            labelString += CombineValues(Localization.PreviewExercisesPage.Kcals, workoutExercise.Kcals.GetValueOrDefault() > 0 ? workoutExercise.Kcals.ToString() : "");
                        }
                        break;
                    case Show.KindEnum.Tabata:
                        {
                            labelString += CombineValues(Localization.PreviewExercisesPage.PrepTime, TimeSpan.FromSeconds(workoutExercise.Prepare).ToString("mm\\:ss", Localization.Culture));
                            labelString += CombineValues(Localization.PreviewExercisesPage.WorkTime, TimeSpan.FromSeconds(workoutExercise.Work).ToString("mm\\:ss", Localization.Culture));
                            labelString += CombineValues(Localization.PreviewExercisesPage.RestTime, TimeSpan.FromSeconds(workoutExercise.Rest).ToString("mm\\:ss", Localization.Culture));
                            labelString += CombineValues(Localization.PreviewExercisesPage.Sessions, workoutExercise.Sessions.ToString());
                            labelString += CombineValues(Localization.PreviewExercisesPage.Cycles, workoutExercise.Cycles.ToString());
                            labelString += CombineValues(Localization.PreviewExercisesPage.Kcals, workoutExercise.Kcals.GetValueOrDefault() > 0 ? workoutExercise.Kcals.ToString() : "");
                        }
                        break;
                    case Show.KindEnum.Sets_Reps:
                        {
                            // For sets and reps, the Sessions and Cycles fields are reused as the
                            // set and rep counts, and Notes carries the weight text.
                            labelString += CombineValues(Localization.PreviewExercisesPage.Sets, workoutExercise.Sessions.ToString());
                            labelString += CombineValues(Localization.PreviewExercisesPage.Reps, workoutExercise.Cycles.ToString());
                            labelString += CombineValues(Localization.PreviewExercisesPage.Weight, workoutExercise.Notes);
                            labelString += CombineValues(Localization.PreviewExercisesPage.Kcals, workoutExercise.Kcals.GetValueOrDefault() > 0 ? workoutExercise.Kcals.ToString() : "");
                        }
                        break;
                }
                // Kinds not listed in the switch leave labelString empty, which clears the figures
                // line.
                KindLabels.Text = labelString;
            }
        }
    }

    [Provides(typeof(CollectionPreviewExerciseExpandedCell))]
    public class CollectionPreviewExerciseExpandedCell : CollectionPreviewExerciseCell
    {
        public CollectionPreviewExerciseExpandedCell(Localization localization) : base(localization) { }

        protected override void SetupUI()
        {
            base.SetupUI();
            // The indicator is switched to its expanded look after the base layout is built, and
            // the grid takes the expanded style class.
            ExpandIndicator.Update(true);
            RootLayout.SetStyleClass("CollectionPreviewExerciseExpandedCellGrid");
            RootLayout.Children.Add(CreateExpandView(), 0, 3);
            Content = RootLayout;
        }

        private View CreateExpandView()
        {
            var subtitleLabel = new Label();
            subtitleLabel.SetStyleClass("CollectionPreviewExerciseCellSubtitleLabel");
            // The path reads SubTitle from the Model property of the binding context; the
            // description label below uses the same path pattern.
            subtitleLabel.SetBinding(Label.TextProperty, $"{nameof(Model)}.{nameof(Show.SubTitle)}");

            var descriptionLabel = new Label();
            descriptionLabel.SetStyleClass("CollectionPreviewExerciseCellDescriptionLabel");
            descriptionLabel.SetBinding(Label.TextProperty, $"{nameof(Model)}.{nameof(Show.Description)}");

            // Ten units of top padding separate these texts from the figures row above.
            var container = new StackLayout { Padding = new Thickness(top: 10.0, left: 0.0, right: 0.0, bottom: 0.0) };
            container.Children.Add(subtitleLabel);
            container.Children.Add(descriptionLabel);

            return container;
        }
    }
}
