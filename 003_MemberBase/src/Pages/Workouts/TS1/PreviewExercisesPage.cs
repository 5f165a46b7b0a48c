/*
 * Shows a workout's exercises as a list whose rows switch between a compact cell and an expanded
 * cell. SetupLoadedLayout wraps each exercise in a view model that carries an expand command.
 * UpdateItemSource flips that model's IsExpand and passes it to ReplaceItem, and
 * ExerciseTemplateSelector picks the cell from IsExpand.
 */
using System.Linq;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.Excercise;
using Member.Base.Cells.CollectionCells;
using Member.Base.Cells.CollectionCells.TS1;
using Member.Base.ViewModels.Cells;
using Xamarin.Forms;
using CollectionPreviewExerciseCell = Member.Base.Cells.CollectionCells.TS1.CollectionPreviewExerciseCell;

namespace Member.Base.Pages.Workouts.TS1
{
    public class PreviewExercisesPage : Member.Base.Pages.Workouts.PreviewExercisesPage
    {
        protected override void SetupControls()
        {
            base.SetupControls();

            CollectionList.ItemTemplate = new ExerciseTemplateSelector();
        }

        /// <summary>
        /// Overridden with no body, so this page sets up no list header.
        /// </summary>
        protected override void SetupListViewHeader()
        {
        }

        protected override void SetupLoadedLayout()
        {
            // Without an intent or a workout, ItemsSource is left as it was.
            if (Intent?.Workout != null)
            {
                var items = Intent.Workout.Excercises.Select(exercise => new PreviewExerciseViewModel(exercise)
                {
                    SectionTitle = exercise.SectionTitle,
                    ExpandCommand = new Command(UpdateItemSource)
                }).ToList();
                
                ItemsSource = items;
            }
        }

        private void UpdateItemSource(object obj)
        {
            if (obj is PreviewExerciseViewModel viewModel)
            {
                // ReplaceItem still runs when obj is some other type; in that case no flag
                // changes.
                viewModel.IsExpand = !viewModel.IsExpand;
            }
            
            ItemsCollection.ReplaceItem(obj);
        }

        public class ExerciseTemplateSelector : DataTemplateSelector
        {
            DataTemplate ExerciseTemplate { get; }
            DataTemplate ExerciseExpandTemplate { get; }
            
            /// <summary>
            /// Both templates are built once per selector, and each calls Resolver.Resolve for its
            /// cell type whenever it creates content.
            /// </summary>
            public ExerciseTemplateSelector()
            {
                ExerciseTemplate = new DataTemplate(Resolver.Resolve<CollectionPreviewExerciseCell>);
                ExerciseExpandTemplate = new DataTemplate(Resolver.Resolve<CollectionPreviewExerciseExpandedCell>);
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // Items of any other type get a null template.
                if (!(item is PreviewExerciseViewModel model))
                {
                    return null;
                }

                if (!model.IsExpand)
                {
                    return ExerciseTemplate;
                }
                
                return ExerciseExpandTemplate;
            }
        }
    }
}
