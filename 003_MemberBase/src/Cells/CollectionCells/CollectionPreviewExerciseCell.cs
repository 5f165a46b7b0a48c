/*
 * Shows an exercise preview row with a thumbnail, name, code and up to four detail lines whose
 * content depends on the exercise kind. SetupUI builds a fixed set of four sub-labels under the
 * name label and places image, text stack and code in a grid with a full-width divider.
 * OnModelUpdated blanks all sub-labels, fills the ones used by the Show's Kind, and then hides
 * every label whose text is blank.
 */
using System;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.ViewModels;
using Member.Base.Api.Models.Serialize.Excercise;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionPreviewExerciseCell))]
    public class CollectionPreviewExerciseCell : CollectionViewCell
    {
        private Label _codeLabel;
        private Image _image;
        private Label _nameLabel;
        /// <summary>
        /// Supplied through the constructor and used only for the label captions and the
        /// time-format culture.
        /// </summary>
        protected readonly Localization Localization;
        /// <summary>
        /// Four slots, which is the most any kind fills; SetupUI creates each label.
        /// </summary>
        private Label[] _sublabels = new Label[4];

        public CollectionPreviewExerciseCell(Localization localization)
        {
            this.Localization = localization;
        }

        protected override void SetupUI()
        {
            _nameLabel = new Label();
            _nameLabel.SetStyleClass("CollectionPreviewExerciseCellNameLabel");

            _image = new Image();
            _image.SetStyleClass("CollectionPreviewExerciseCellImage");

            for (int i = 0; i < 4; i++)
            {
                _sublabels[i] = new Label();
                _sublabels[i].SetStyleClass("CollectionPreviewExerciseCellSublabel");
            }

            var stackLayout = new StackLayout()
            {
                Children =
                {
                    _nameLabel,
                }
            }.SetStyleClass("CollectionPreviewExerciseCellStackLayout");

            // Appended in index order, so slot 0 sits directly under the name.
            foreach (Label label in _sublabels)
            {
                stackLayout.Children.Add(label);
            }

            _codeLabel = new Label().SetStyleClass("CollectionPreviewExerciseCodeLabel");

            var lineView = new BoxView().SetStyleClass("HorizontalLineMain");

            // Image is at column 0, the stack at column 1 and the code at column 2, all in row 0.
            // The line is added last at column 0, so it draws over the others; its span is widened
            // below.
            var innerGrid = new Grid()
            {
                Children =
                {
                    _image,
                    {stackLayout, 1, 0},
                    {_codeLabel, 2 ,0},
                    lineView
                }
            }.SetStyleClass("CollectionPreviewExerciseCellGrid");

            Grid.SetColumnSpan(lineView, 3);

            Content = innerGrid;
        }

        protected override void OnModelUpdated(object model)
        {
            // If the converted model is null or not a Show, the pattern match fails and the cell
            // keeps its previous content.
            model = model.GetModelFromObject<Show>();
            if (model is Show show)
            {
                // Cleared first so that text from an earlier model cannot stay in slots the
                // current kind leaves unset, e.g. a Time show only sets slots 0 and 1.
                foreach (var label in _sublabels)
                {
                    label.Text = "";
                }

                if (show.Kind == Show.KindEnum.Time)
                {
                    // TotalTime is in seconds: 125 gives "02:05". mm is the minutes component of
                    // the TimeSpan, so whole hours are not shown.
                    _sublabels[0].Text = Localization.PreviewExercisesPage.Time + " " +
                                         TimeSpan.FromSeconds(show.TotalTime)
                                                 .ToString("mm\\:ss", Localization.Culture);
                    // Kcals is read with GetValueOrDefault, so a missing value or one at or below
                    // zero leaves the slot empty and hidden.
                    _sublabels[1].Text = show.Kcals.GetValueOrDefault() <= 0 ? "" : string.Format(
                        "{0} {1}",
                        Localization.PreviewExercisesPage.Kcals,
                        show.Kcals);
                }
                else if (show.Kind == Show.KindEnum.Tabata)
                {
                    _sublabels[0].Text = Localization.PreviewExercisesPage.Time + " " +
                                         TimeSpan.FromSeconds(show.TotalTime)
                                                 .ToString("mm\\:ss", Localization.Culture);
                    _sublabels[1].Text = Localization.PreviewExercisesPage.Sessions + " " + show.Sessions;
                    _sublabels[2].Text = Localization.PreviewExercisesPage.Cycles + " " + show.Cycles;
                    _sublabels[3].Text = show.Kcals.GetValueOrDefault() <= 0 ? "" : string.Format(
                                             "{0} {1}",
                                             Localization.PreviewExercisesPage.Kcals,
                                             show.Kcals);
                }
                else if (show.Kind == Show.KindEnum.Sets_Reps)
                {
                    // For Sets_Reps, Sessions is shown as sets, Cycles as reps and Notes as
                    // weight.
                    _sublabels[0].Text = Localization.PreviewExercisesPage.Sets + " " + show.Sessions;
                    _sublabels[1].Text = Localization.PreviewExercisesPage.Reps + " " + show.Cycles;
                    _sublabels[2].Text = string.IsNullOrEmpty(show.Notes) ? "" : Localization.PreviewExercisesPage.Weight + " " + show.Notes;
                    _sublabels[3].Text = show.Kcals.GetValueOrDefault() <= 0 ? "" : string.Format(
                        "{0} {1}",
                        Localization.PreviewExercisesPage.Kcals,
                        show.Kcals);
                }

                _codeLabel.Text = show.Code;
                foreach (var label in _sublabels)
                {
                    // Visibility follows the text, so unused slots and any kind not handled above
                    // collapse instead of leaving gaps.
                    label.IsVisible = !string.IsNullOrWhiteSpace(label.Text);
                }

                _codeLabel.IsVisible = !string.IsNullOrWhiteSpace(_codeLabel.Text);
                _nameLabel.Text = show.Name;
                _image.SourceFromCache(show.ThumbnailUrl, resolution: ImageResolution.Medium);
            }
        }

        /// <summary>
        /// Returns empty for a null or empty value; otherwise key, a space, the value and four
        /// trailing spaces, e.g. ("Sets", "3") gives "Sets 3    ".
        /// </summary>
        protected string CombineValues(string key, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            else
            {
                return key + " " + value + "    ";
            }
        }
    }
}
