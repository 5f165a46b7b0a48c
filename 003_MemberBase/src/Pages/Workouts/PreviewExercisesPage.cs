/*
 * Shows a workout's exercises in a collection view, with each exercise's section title placed
 * before it as a header item. LoadPageAsync fetches the workout by id when the intent does not
 * already carry it, and it records an Open event only when this page is on top of the navigation
 * stack. SetupLoadedLayout then turns the workout into one flat list of title strings and exercise
 * view models, and TemplateSelector picks a cell template for each item. Tapping an exercise opens
 * PreviewExercisePage and passes the workout along.
 */
using App.Platform.Ioc;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.ViewModels;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using Member.Base.Api.Controllers.Media;
using Member.Base.Cells.CollectionCells;
using Member.Base.Headers;
using App.Platform.Api.Controllers.Stats;

namespace Member.Base.Pages.Workouts
{
    [Provides(typeof(PreviewExercisesPage))]
    public class PreviewExercisesPage : AsyncBaseListViewPageWithIntent<PreviewExercisesPage.IntentType, CollectionPreviewExerciseCell>
    {
        /// <summary>
        /// Makes the base page render items through CollectionList, which SetupControls then gives
        /// the template selector.
        /// </summary>
        protected override bool UseCollectionView => true;

        public PreviewExercisesPage()
        {
            Title = Localization.PreviewExercisesPage.Title;
        }
        protected override void SetupControls()
        {
            base.SetupControls();
            // The selector wraps the resolved exercise cell template, so header strings and
            // exercises can share one collection.
            CollectionList.ItemTemplate = new TemplateSelector(new DataTemplate(() => Resolver.Resolve<CollectionPreviewExerciseCell>()));
        }
        public void HandleTap(object item)
        {
            OnItemTapped(item);
        }
        protected override async Task OnItemTapped(object item)
        {
            // When the tapped item yields no Show model, the tap does nothing.
            var excercise = item.GetModelFromObject<Api.Models.Serialize.Excercise.Show>();
            if (excercise != null)
            {
                await NavigationService.NavigateToAsync<Api.Models.Serialize.Excercise.Show, PreviewExercisePage>(
                    page =>
                    {
                        // The workout comes from the intent, which LoadPageAsync filled in if it
                        // was missing.
                        page.Workout = Intent.Workout;
                    },
                    excercise,
                    true);
            }
        }

        public class TemplateSelector : DataTemplateSelector
        {
            DataTemplate ExerciseTemplate { get; }
            DataTemplate HeaderTemplate { get; } = new DataTemplate(typeof(CollectionTextHeader));

            public TemplateSelector(DataTemplate exerciseTemplate)
            {
                ExerciseTemplate = exerciseTemplate;
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // SetupLoadedLayout adds section titles as plain strings, so any string gets the
                // header template and everything else gets the exercise cell.
                if (item is string)
                    return HeaderTemplate;

                return ExerciseTemplate;
            }
        }

        /// <summary>
        /// Callers may pass the workout itself or only its id; LoadPageAsync loads the workout when
        /// only the id is set.
        /// </summary>
        public class IntentType
        {
            public long WorkoutId { get; set; }
            public Api.Models.Serialize.Workout.Show Workout { get; set; }
        }
        protected override async Task LoadPageAsync()
        {
            if (Intent.Workout == null)
            {
                var response = await new WorkoutsController().ShowAsync(Intent.WorkoutId);
                // On a failed response the method returns without setting the workout or tracking
                // the open event.
                if (!response.IsSuccessStatusCode)
                    return;
                Intent.Workout = response.Workout;
            }

            if (Navigation?.NavigationStack?.LastOrDefault() == this) // If fully loaded and page is visible
            {
                StatsController.TrackWorkoutEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.Open, Intent.Workout.Id);
            }
        }
        protected override void SetupLoadedLayout()
        {
            var dataSource = new List<object>();

            // Example: exercises A titled "Warm up", B with a blank title and C titled "Core" give
            // ["Warm up", A, B, "Core", C].
            foreach (var exercise in Intent.Workout.Excercises)
            {
                if (!string.IsNullOrWhiteSpace(exercise.SectionTitle))
                    dataSource.Add(exercise.SectionTitle);

                dataSource.Add(new ElementViewModel(exercise));
            }

            ItemsSource = dataSource;
        }
    }
}
